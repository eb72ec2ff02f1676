/// <summary>
/// How far SoundManager spreads a clip's pitch around 1 (see PlayClipAtPoint).
/// </summary>
public enum pitchVariance
{
    None,
    Mild,
    Medium,
    Strong
}
