namespace BribeRel.Net.PCL.BribeRelClient
{
    public partial class BribeRelConnection
    {
        /// <summary>
        /// Closes the connection; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Close runs only when disposing is true; a call with false only sets the flag.
                Close();
            }

            disposed = true;
        }
    }
}
