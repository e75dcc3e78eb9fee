/*
 * Removes temporary build folders on disposal: it deletes this builder's folder with all its
 * contents, then removes each parent folder only when no subfolders remain in it.
 */
using System;
using System.IO;

namespace PelraFen.Editing
{
    public class ContentBuilder : IDisposable
    {
        bool _isDisposed;
        readonly string _outputDirectory;
        string _buildDirectory;
        string _processDirectory;
        string _baseDirectory;

        static int _directorySalt;
        
        void DeleteTempDirectory()
        {
            Directory.Delete(_buildDirectory, true);

            // Only subfolders are counted here, and Directory.Delete without recursion throws if
            // files are left.
            if (Directory.GetDirectories(_processDirectory).Length == 0)
            {
                Directory.Delete(_processDirectory);

                if (Directory.GetDirectories(_baseDirectory).Length == 0)
                {
                    Directory.Delete(_baseDirectory);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // The flag is set before deleting, so a second Dispose does nothing even if the
                // first deletion threw.
                _isDisposed = true;
                DeleteTempDirectory();
            }
        }
    }
}
