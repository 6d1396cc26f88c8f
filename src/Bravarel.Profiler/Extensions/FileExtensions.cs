namespace Bravarel.Profiler.Extensions
{
    /// <summary>
    /// Provides extension methods for file operations.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Determines whether the file is already in use by another process.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns><c>true</c> if the file is locked. Else, <c>false</c>.</returns>
        public static bool IsFileLocked(this string path)
        {
            // Attempts to open the file without sharing, we'll catch the
            // thrown IOExceptions which indicate that the file is in use.
            try
            {
                using FileStream file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
                // The using declaration would dispose the stream anyway; the explicit Close only
                // releases the handle before returning.
                file.Close();

                // .. no, we were able to open the file.
                return false;
            }
            catch (IOException)
            {
                // .. yes, we weren't able to open the file.
                return true;
            }
        }
    }
}
