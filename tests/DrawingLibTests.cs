using DrawingLib;
using Xunit;

namespace Tests
{
    public class DrawingLibTests
    {
        [Fact]
        public void UndoStack_KeepsTheNewestRecordsAndPopsNewestFirst()
        {
            var stack = new UndoStack<string>(2);
            stack.Push("a");
            stack.Push("b");
            stack.Push("c");

            Assert.Equal(2, stack.Count);
            Assert.Equal("c", stack.Pop());
            Assert.Equal("b", stack.Pop());
            Assert.Null(stack.Pop());
        }
    }
}
