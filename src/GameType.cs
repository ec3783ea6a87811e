/// <summary>
/// Three build kinds, in order Default (0), Demo (1) and Beta (2).
/// </summary>
public enum GameType
{
  Default,
  Demo,
  Beta,
}
