/*
 * Platform contract to read, write and check the system clipboard text.
 */
namespace ZendeTix.Core.Interface
{
    public interface IClipBoard
    {
        string GetTextFromClipBoard();

        void PutTextIntoClipBoard(string text);

        bool IsClipBoardEmpty();

    }
}
