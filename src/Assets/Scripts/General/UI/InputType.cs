/// <summary>
/// Four input device kinds, valued 0 to 3 in declaration order.
/// </summary>
public enum InputType
{
	Keyboard,
	PlayStation,
	Switch,
	XBox
}
