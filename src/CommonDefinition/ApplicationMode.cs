namespace CommonDefinition
{
    public enum ApplicationMode
    {
        UniversMode = 0,
        ServiceMode = 1,
        FetalMode = 2
    }
}
