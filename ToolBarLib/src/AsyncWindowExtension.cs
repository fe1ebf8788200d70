using System;
using System.Windows;

namespace ToolBarLib
{
    public static class AsyncWindowExtension
    {
        public static System.Threading.Tasks.Task<System.Nullable<bool>> ShowDialogAsync(this System.Windows.Window self)
        {
            if (self == null)
            {
                throw new System.ArgumentNullException("self");
            }
            var completion = new System.Threading.Tasks.TaskCompletionSource<System.Nullable<bool>>();
            // BeginInvoke queues ShowDialog, so the task is returned before the modal loop starts
            // and completes with the dialog's result when it closes.
            self.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    completion.SetResult(self.ShowDialog());
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            }));
            return completion.Task;
        }
    }
}
