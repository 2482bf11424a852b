/*
 * Computes a hash of a file's contents with one of five framework hash classes, chosen through the
 * HashAlgorithm enum, and hands the result back through a ref string. Each switch case opens the
 * file read-only, hashes the whole stream, formats the digest as uppercase hex byte pairs joined
 * by hyphens, and disposes the stream in a finally block. sHash is cleared on entry, so any
 * failure leaves it empty. A shared two-placeholder message wraps I/O errors with the file path
 * and the original message.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace Utilities.Security
{
    /// <summary>
    /// Stellt die Funktion OSHash.OSComputeHashFromFile zur Verfügung. OSHash.OSComputeHashFromFile verwendet die .NET Framework Hash-Funktionen des Betriebssystems.
    /// </summary>
    public sealed class OSHash
    {
        /// <summary>
        /// Legt fest, welcher Hash-Algorithmus verwendet wird.
        /// </summary>
        [ReadOnly(true)]
        public enum HashAlgorithm
        {
            /// <summary>
            /// None has no case in the switch below, so passing it ends in NotImplementedException.
            /// </summary>
            None,
            MD5,
            SHA1,
            SHA256,
            SHA384,
            SHA512
        }

        /// <summary>
        /// System.Environment.NewLine
        /// </summary>
        private static string nl = Environment.NewLine;

        /// <summary>
        /// Berechnet unter Verwendung des .NET-Frameworks einen Hash-Wert für eine beliebige Datei.
        /// </summary>
        /// <param name="sFileToHash">Die zu prüfende Datei.</param>
        /// <param name="algo">Der zu verwendende Hash-Algorithmus.</param>
        /// <param name="sHash">Der berechnete Hash-Wert.</param>
        public static void OSComputeHashFromFile(string sFileToHash, HashAlgorithm algo, ref string sHash)
        {
            FileStream fs = null;
            // Cleared before any work so that, when an exception escapes, the caller's variable
            // holds an empty string rather than an earlier value.
            sHash = string.Empty;
            // {0} receives the file path and {1} the inner exception's message; the template is
            // only formatted inside a catch block.
            string serr = "Beim Versuch, den Hashwert für die Datei" + nl
                + "{0}" + nl
                + "zu berechnen, ist ein Ein-/Ausgabefehler aufgetreten." + nl + "{1}";

            switch (algo)
            {
                case HashAlgorithm.MD5:
                    using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                    {
                        try
                        {
                            // A missing file or directory raises FileNotFoundException or
                            // DirectoryNotFoundException, both derived from IOException, so they
                            // are wrapped below with the path in the message.
                            fs = new FileStream(sFileToHash, FileMode.Open, FileAccess.Read);
                            byte[] hash = md5.ComputeHash(fs);
                            // BitConverter.ToString writes two hex digits per byte with a hyphen
                            // between bytes; the 16-byte MD5 digest gives 16*2 + 15 = 47
                            // characters.
                            sHash = BitConverter.ToString(hash);

                            hash = null;
                        }
                        catch (IOException exc)
                        {
                            // Only IOException is caught and passed on with the file name; other
                            // failures such as a missing permission or an invalid path reach the
                            // caller as they are.
                            serr = string.Format(serr, sFileToHash, exc.Message);
                            throw new IOException(serr, exc);
                        }
                        finally
                        {
                            // fs stays null when the FileStream constructor throws, so the check
                            // avoids a NullReferenceException that would hide the original error.
                            if (fs != null) fs.Dispose();
                        }
                    }
                    break;
                case HashAlgorithm.SHA1:
                    using (SHA1Managed sha1 = new SHA1Managed())
                    {
                        try
                        {
                            fs = new FileStream(sFileToHash, FileMode.Open, FileAccess.Read);
                            byte[] hash = sha1.ComputeHash(fs);
                            // The 20-byte SHA-1 digest gives 20*2 + 19 = 59 characters.
                            sHash = BitConverter.ToString(hash);

                            hash = null;
                        }
                        catch (IOException exc)
                        {
                            serr = string.Format(serr, sFileToHash, exc.Message);
                            throw new IOException(serr, exc);
                        }
                        finally
                        {
                            if (fs != null) fs.Dispose();
                        }
                    }
                    break;
                case HashAlgorithm.SHA256:
                    using (SHA256Managed sha256 = new SHA256Managed())
                    {
                        try
                        {
                            fs = new FileStream(sFileToHash, FileMode.Open, FileAccess.Read);
                            byte[] hash = sha256.ComputeHash(fs);
                            // The 32-byte SHA-256 digest gives 32*2 + 31 = 95 characters.
                            sHash = BitConverter.ToString(hash);

                            hash = null;
                        }
                        catch (IOException exc)
                        {
                            serr = string.Format(serr, sFileToHash, exc.Message);
                            throw new IOException(serr, exc);
                        }
                        finally
                        {
                            if (fs != null) fs.Dispose();
                        }
                    }
                    break;
                case HashAlgorithm.SHA384:
                    using (SHA384Managed sha384 = new SHA384Managed())
                    {
                        try
                        {
                            fs = new FileStream(sFileToHash, FileMode.Open, FileAccess.Read);
                            byte[] hash = sha384.ComputeHash(fs);
                            // The 48-byte SHA-384 digest gives 48*2 + 47 = 143 characters.
                            sHash = BitConverter.ToString(hash);

                            hash = null;
                        }
                        catch (IOException exc)
                        {
                            serr = string.Format(serr, sFileToHash, exc.Message);
                            throw new IOException(serr, exc);
                        }
                        finally
                        {
                            if (fs != null) fs.Dispose();
                        }
                    }
                    break;

                case HashAlgorithm.SHA512:
                    using (SHA512Managed sha512 = new SHA512Managed())
                    {
                        try
                        {
                            fs = new FileStream(sFileToHash, FileMode.Open, FileAccess.Read);
                            byte[] hash = sha512.ComputeHash(fs);
                            // The 64-byte SHA-512 digest gives 64*2 + 63 = 191 characters.
                            sHash = BitConverter.ToString(hash);

                            hash = null;
                        }
                        catch (IOException exc)
                        {
                            serr = string.Format(serr, sFileToHash, exc.Message);
                            throw new IOException(serr, exc);
                        }
                        finally
                        {
                            if (fs != null) fs.Dispose();
                        }
                    }
                    break;
                default:
                    // Reached for None and for any integer cast to HashAlgorithm outside the five
                    // named values; no file is opened and sHash stays empty.
                    throw new NotImplementedException("Unbekannter oder ungültiger Hash-Algorithmus!");
            }

        }
    }
}
