namespace Skilful
{
    /// <summary>
    /// One element of the frame mesh that TAmodel.makeFrames takes.
    /// </summary>
    public class Mesh
    {
    }
}
