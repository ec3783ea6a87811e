/// <summary>
/// Something the cross hair can focus and scan an essence from.
/// </summary>
public interface EssenceScannable
{
    string name { get; }
    SphereRegion sphereRegion { get; }

    void Focus(bool inRegion);
    void Unfocus();
    Essence ScannableEssence(bool inRegion);
    void OnScan();
}
