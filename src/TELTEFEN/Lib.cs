namespace TELTEFEN
{
    /// <summary>
    /// The author's shared utility class; the files here import it with "using static", and call
    /// none of its members.
    /// </summary>
    public static class Lib
    {
    }
}
