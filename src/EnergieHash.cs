using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.Security
{
    /// <summary>
    /// <para>Stellt die Funktion EnergieHash.HashKeyValue bereit, mit der der Hashwert aus einem in den Speicher geschützten Schlüsselwert berechnet werden kann.</para>
    /// </summary>
    public sealed class EnergieHash
    {
        /// <summary>
        /// <para>Gibt die Hex-Repräsentation eines aus einem in den Prozess-Speicher geschützten ASCII-Strings berechneten SHA-256-Hashwert zurück.</para>
        /// </summary>
        /// <param name="protectedByteArray">Referenz-Parameter. Ein Byte-Array, dass den ungeschützten ASCII-String enthält und anschließend mit ProtectedMemory.Protect() geschützt wird.</param>
        /// <param name="originalStringLength">Die Länge des ASCII-Strings.</param>
        public static string HashKeyValue(ref byte[] protectedByteArray, int originalStringLength)
        {
            // UTF8 Encoding
            Encoding utf8 = new UTF8Encoding();

            // Stays null when any step of the first try fails, and each caught failure returns an
            // empty string before the hash step, so the stream below never receives a null buffer.
            byte[] unprotectedByteArray = null;

            try
            {
                // Holt das Byte-Array aus dem geschützten Speicher
                ProtectedMemory.Unprotect(protectedByteArray, MemoryProtectionScope.SameProcess);

                // String aus dem Byte-Array erzeugen
                string unprotectedStr = utf8.GetString(protectedByteArray);

                // Byte-Array wieder im Speicher schützen
                ProtectedMemory.Protect(protectedByteArray, MemoryProtectionScope.SameProcess);

                // unerwünschte Zeichen entferen
                unprotectedStr = unprotectedStr.Substring(0, Math.Min(Math.Max(originalStringLength, 0), unprotectedStr.Length));

                // UTF8-Encoding in unprotectedByteArray schreiben
                unprotectedByteArray = utf8.GetBytes(unprotectedStr);

                // Referenzen auf Objekte mit sensiblen Informationen löschen
                unprotectedStr = string.Empty;
            }
            catch (EncoderFallbackException)
            {
                // Fehler bei Umwandlung in einen byte array
                return string.Empty;
            }
            catch (ArgumentNullException)
            {
                // Fehler bei ProtectedMemory.Unprotect()
                return string.Empty;
            }

            // Variablen generieren
            string hashValue = string.Empty;
            // Declared outside the using blocks so the finally below can still run after a
            // failure; both are disposed by their using statements.
            MemoryStream mem = null;
            SHA256CryptoServiceProvider sha256 = null;

            // Hash-Wert berechnen
            try
            {
                // Any exception while hashing yields an empty string instead of being passed on to
                // the caller.
                using (sha256 = new SHA256CryptoServiceProvider())
                {
                    using (mem = new MemoryStream(unprotectedByteArray))
                    {
                        // The digest covers only the UTF-8 bytes of the string cut to
                        // originalStringLength, not the whole decrypted buffer, so trailing
                        // padding bytes don't change the result.
                        byte[] hashByteArray = sha256.ComputeHash(mem);

                        // Hash-Wert in String überführen
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < hashByteArray.Length; i++)
                        {
                            // "x2" already gives lowercase two-digit hex; ToUpper makes the output
                            // uppercase, e.g. byte 0xAB becomes "AB". A SHA-256 digest of 32 bytes
                            // gives 64 characters.
                            sb.Append(hashByteArray[i].ToString("x2").ToUpper());
                        }

                        hashValue = sb.ToString();
                    }
                }
            }
            catch
            {
                // Returns before the forced collections below, so they run only after a successful
                // hash.
                return string.Empty;
            }
            finally
            {
                // Referenz auf das Byte-Array mit dem Schlüsselinhalt freigeben
                unprotectedByteArray = null;
            }

            // Alle Generationen 2 räumen
            GC.Collect(2, GCCollectionMode.Forced);
            // Alle Generationen 1 räumen
            GC.Collect(1, GCCollectionMode.Forced);

            return hashValue;
        }
    }
}
