/// <summary>
/// Auto is -1 so each Lod_N keeps the number N.
/// </summary>
public enum lodselect
{
    //     Automatic detection
    Auto = -1,
    //     Lod level 0
    Lod_0 = 0,
    //     Lod level 1
    Lod_1 = 1,
    //     Lod level 2
    Lod_2 = 2
}
