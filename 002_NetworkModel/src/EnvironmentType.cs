/// <summary>Where a material is lit: the garage or a race scene.</summary>
public enum EnvironmentType
{
    Garage,
    Race,
}
