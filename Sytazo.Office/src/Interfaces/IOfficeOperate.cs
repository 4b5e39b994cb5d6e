namespace Sytazo.Office.Interfaces
{
    /// <summary>
    /// Imports an Office file into the board, and saves it back.
    /// </summary>
    public interface IOfficeOperate
    {
        void OpenOfficeFile(string filePath);

        void SaveOfficeFile();
    }
}
