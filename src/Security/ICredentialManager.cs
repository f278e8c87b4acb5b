/*
 * Keeps a string per id, with get, set and remove.
 */
namespace SelviTo.Security
{
    internal interface ICredentialManager
    {
        string GetCredential(string id);
        void SetCredential(string id, string value);
        void RemoveCredential(string id);
    }
}
