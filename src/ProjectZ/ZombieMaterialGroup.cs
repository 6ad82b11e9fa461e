namespace Cynora.ProjectZ
{
    /// <summary>
    /// Names four zombie material groups, with Plumber first as the zero value.
    /// </summary>
    public enum ZombieMaterialGroup
    {
        Plumber,
        FatMale,
        FatFemale,
        Cop
    }
}
