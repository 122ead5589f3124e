/*
 * Declares a contract for objects that expose a readable and writable Scale string.
 */
namespace ZalleDex
{
    public interface IHasScale
    {
        string Scale { get; set; }
        
    }
}
