namespace ZendeTix.Core.Enums
{
    /// <summary>
    /// The member name is part of the name logins are stored under (StorageExpert).
    /// </summary>
    public enum EnvironmentEnum { Debug, Production, UAT }

    /// <summary>
    /// The server's filetype values.
    /// </summary>
    public enum DownFileType { IMAGE = 1, VIDEO = 2 }

    public enum DefaultAvatarEnum { Expert, Farmer, Shop, IdentityVerificationFront, IdentityVerificationContrary }
}
