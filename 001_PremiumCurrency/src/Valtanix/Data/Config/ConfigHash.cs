namespace Valtanix.Data.Config
{
    /// <summary>
    /// The hash value is compared when loading to detect a project exported from another version.
    /// </summary>
    public static class ConfigHash
    {
        // This is calculated based on the exported project
        // The value here is used to check the same version of project when loading.
        // When its incorrect then the project needs updating to the version it was exported from.
        public const string HashValue = "1b38df93b5699b97f8bbe42f7852305e";
    }
}
