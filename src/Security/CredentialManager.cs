/*
 * Reads, writes and deletes string values of one key under HKEY_CURRENT_USER, opening the key
 * afresh for each call and disposing of it at once. Reading and removing only open a key that
 * already exists, so both do nothing when the key or value is absent, and reading then gives null.
 * Writing creates the key first. A value stored as a type other than a string reads as null.
 */
using Microsoft.Win32;

namespace SelviTo.Security
{
    /// <summary>
    /// Keeps one value per product id in the current user's registry, under
    /// RALVINO_REGISTRY_ROOT\RALVINO_LICENSE_IDENTIFIER.
    /// </summary>
    internal class CredentialManager : ICredentialManager
    {
        private const string KeyPath = Constants.RALVINO_REGISTRY_ROOT + @"\" + Constants.RALVINO_LICENSE_IDENTIFIER;

        public string GetCredential(string id)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(id) as string;
            }
        }

        public void SetCredential(string id, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(id, value);
            }
        }

        public void RemoveCredential(string id)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
            {
                key?.DeleteValue(id, false);
            }
        }
    }
}
