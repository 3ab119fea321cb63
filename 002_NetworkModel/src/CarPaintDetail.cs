/// <summary>
/// Painted part of a car body. The value is the part's palette entry and the submesh of the paint fill mesh.
/// </summary>
public enum CarPaintDetail
{
    DOORS = 1,
}
