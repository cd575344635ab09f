namespace fogs.proto.att
{
    /// <summary>
    /// Attribute keys in the server's attribute protocol; the values are the client's
    /// RolebaseAttribute values.
    /// </summary>
    public enum AttributeType
    {
        life = (int)RolebaseAttribute.HP,
    }
}
