/// <summary>
/// The first member is 0, so an unset skinselect is SkinA.
/// </summary>
public enum skinselect
{
    //     Dota 2 skin A
    SkinA = 0,
    //     Dota 2 skin B
    SkinB = 1,
    //     Dota 2 skin C
    SkinC = 2
}
