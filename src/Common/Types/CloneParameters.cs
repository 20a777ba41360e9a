namespace SyteVia.Common.Types
{
    /// <summary>
    /// Options for CopyFrom; none are defined yet.
    /// </summary>
    public class CloneParameters
    {
    }
}
