/*
 * Records one element's move as its Id plus the LevelInfo it held before and after the move. Undo
 * and Redo pass the Id and the matching level to an ILevelErratic, which reassigns that level to
 * the element.
 */
namespace Sytazo.Paint.Framework.Level
{
    internal class LevelMoveResult
    {
        private readonly string element;

        private readonly LevelInfo newLevel;

        private readonly LevelInfo oldLevel;

        internal LevelMoveResult(ILevelElement element, LevelInfo newLevel, LevelInfo oldLevel)
        {
            // Only the Id is kept, so the record does not hold a reference to the element itself.
            this.element = element.Id;
            this.newLevel = newLevel;
            this.oldLevel = oldLevel;
        }

        private string Element => element;

        private LevelInfo NewLevel => newLevel;

        private LevelInfo OldLevel => oldLevel;

        public void Undo(ILevelErratic LevelErratic)
        {
            LevelErratic.MoveTo(this.Element, OldLevel);
        }

        public void Redo(ILevelErratic LevelErratic)
        {
            LevelErratic.MoveTo(this.Element, NewLevel);
        }
    }
}
