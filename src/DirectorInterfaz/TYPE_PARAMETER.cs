namespace DirectorInterfaz
{
    /// <summary>
    /// the kinds of action parameter; a ParameterBase and the ParameterUI that edits it share one
    /// </summary>
    public enum TYPE_PARAMETER
    {
        Check,
        Float,
        Int,
        Object,
        Text,
        TwoOption,
        Vector
    }
}
