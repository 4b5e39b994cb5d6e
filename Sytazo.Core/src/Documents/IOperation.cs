namespace Sytazo.Documents
{
    /// <summary>
    /// Define an interface for undo&amp;redo opertation.
    /// </summary>
    public interface IOperation
    {        
        /// <summary>
        /// Redo applies the operation and Undo reverses it; each must exactly reverse the other.
        /// </summary>
        void Redo();        
        void Undo();        
    }
   
}
