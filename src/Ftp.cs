/*
 * Static helpers that each send one FtpWebRequest with the given credentials: an upload that
 * streams a local file, and existence, rename and delete calls that read the server's reply. The
 * three reply-based calls return true on success, turn a 550 "file unavailable" reply into false,
 * rethrow any other WebException, and close whatever response they got in a finally block.
 * Credentials default to an anonymous login, and no method keeps state between calls.
 */
using System.IO;
using System.Net;
using System.Diagnostics;

namespace MileTix
{
    public static class Ftp
    {
        /// <summary>
        /// Copies the file in 2048-byte chunks into the request stream; failures surface as
        /// exceptions rather than as a false result. A timeout of -1 equals Timeout.Infinite, so by
        /// default the request waits without limit.
        /// </summary>
        public static bool UploadFile(string localPath, string ftpPath, string userName = "anonymous", string password = @"guest@mail.example", bool useBinary = true, bool usePassive = true, int timeout = -1)
        {
            Debug.Assert(localPath != null);
            Debug.Assert(ftpPath != null);
            Debug.Assert(userName != null);
            Debug.Assert(password != null);
            Debug.Assert(File.Exists(localPath));
            var result = false;
            var byteCount = 0;
            var request = (FtpWebRequest)WebRequest.Create(ftpPath);
            request.Credentials = new NetworkCredential(userName, password);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.UseBinary = useBinary;
            request.UsePassive = usePassive;
            request.Timeout = timeout;
            var bytes = new byte[2048];
            using (var file = new FileStream(localPath, FileMode.Open, FileAccess.Read))
            {
                using (var stream = request.GetRequestStream())
                {
                    int bc;
                    // Read returns 0 only at end of file, which ends the loop; the last chunk may
                    // be shorter than the buffer, so only bc bytes are written.
                    while (0 < (bc = file.Read(bytes, 0, bytes.Length)))
                    {
                        stream.Write(bytes, 0, bc);
                        byteCount += bc;
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the file's timestamp request as a probe: any successful reply means the file is
        /// there.
        /// </summary>
        public static bool FileExists(string ftpPath, string userName = "anonymous", string password = @"guest@mail.example")
        {
            var result = false;
            var request = (FtpWebRequest)WebRequest.Create(ftpPath);
            request.Credentials = new NetworkCredential(userName, password);
            request.Method = WebRequestMethods.Ftp.GetDateTimestamp;
            FtpWebResponse response = null;
            try
            {
                response = (FtpWebResponse)request.GetResponse();
                result = true;
            }
            catch (WebException ex)
            {
                response = (FtpWebResponse)ex.Response;
                // ex.Response may be null when no FTP reply came back (for example a DNS or
                // connection failure); the WebException is then rethrown.
                if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    result = false;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                // Closing here covers both the success reply and the error reply taken from the
                // exception.
                response?.Close();
            }
            return result;
        }

        /// <summary>
        /// newFileName is sent as the rename target; a 550 reply, such as for a missing source
        /// file, gives false.
        /// </summary>
        public static bool RenameFile(string ftpPath, string newFileName, string userName = "anonymous", string password = @"guest@mail.example")
        {
            var result = false;
            var request = (FtpWebRequest)WebRequest.Create(ftpPath);
            request.Credentials = new NetworkCredential(userName, password);
            request.Method = WebRequestMethods.Ftp.Rename;
            request.RenameTo = newFileName;
            FtpWebResponse response = null;
            try
            {
                response = (FtpWebResponse)request.GetResponse();
                result = true;
            }
            catch (WebException ex)
            {
                response = (FtpWebResponse)ex.Response;
                if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    result = false;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                response?.Close();
            }
            return result;
        }

        /// <summary>
        /// Returns false rather than throwing when the server reports the file unavailable, so
        /// deleting a missing file is not an error.
        /// </summary>
        public static bool DeleteFile(string ftpPath, string userName = "anonymous", string password = @"guest@mail.example")
        {
            var result = false;
            var request = (FtpWebRequest)WebRequest.Create(ftpPath);
            request.Credentials = new NetworkCredential(userName, password);
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            FtpWebResponse response = null;
            try
            {
                response = (FtpWebResponse)request.GetResponse();
                result = true;
            }
            catch (WebException ex)
            {
                response = (FtpWebResponse)ex.Response;
                if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    result = false;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                response?.Close();
            }
            return result;
        }
    }
}
