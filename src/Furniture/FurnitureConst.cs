namespace Furniture
{
    /// <summary>
    /// Constants of the home layout: the three planes furniture stands in (the floor and the two
    /// walls, along X and along Z), the quarter turn furniture rotates by, the positions of the
    /// length, width and height in a furniture row's cover array, and the first put type that is
    /// a whole room rather than a piece.
    /// </summary>
    public static class FurnitureConst
    {
        public const int Part_Z = 1;
        public const int Part_Floor = 2;
        public const int Part_X = 3;

        public const int DEG90 = 90;

        public const int FURNITURE_LENGTH_INDEX = 0;
        public const int FURNITURE_WIDTH_INDEX = 1;
        public const int FURNITURE_HEIGHT_INDEX = 2;

        public const int FURNITURE_TYPE_HOME = 10;
    }
}
