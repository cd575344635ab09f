using UnityEngine;

namespace Furniture
{
    /// <summary>Ties a furniture model in the scene to its furniture, so a touch on the model finds it.</summary>
    public class FurnitureComponent : MonoBehaviour
    {
        public FurnitureBase furniture;

        public void SetFurniture(FurnitureBase f)
        {
            furniture = f;
        }
    }
}
