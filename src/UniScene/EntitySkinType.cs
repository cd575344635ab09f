namespace UniScene
{
    /// <summary>
    /// Kinds of EntitySkin change callbacks (the int first argument of SetChangeCallback's
    /// action; the second is the SkinComponentsType changed). EntitySkin reports a component
    /// whose model was changed or loaded as EST_CHANGE_COMPONENT (its SkinT).
    /// </summary>
    public static class EntitySkinType
    {
        public const int EST_CHANGE_COMPONENT = 1;
        public const int EST_MESH_LOADED = 2;
    }
}
