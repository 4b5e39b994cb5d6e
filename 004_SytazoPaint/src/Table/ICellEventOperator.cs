/*
 * Declares paired methods for adding listeners and removing them again.
 */
namespace Sytazo.Paint.Table
{
    public interface ICellEventOperator
    {
        void AddListener();

        void RemoveListener();
    }
}
