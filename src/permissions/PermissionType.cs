namespace quarefen.permissions {
    /// <summary>
    /// Permissions the platform services can check and ask for.
    /// </summary>
    public enum PermissionType {
        Camera
    }
}
