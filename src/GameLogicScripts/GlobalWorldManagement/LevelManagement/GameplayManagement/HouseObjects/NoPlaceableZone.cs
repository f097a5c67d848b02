using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    //если наткнулись на данный объект в шаге - то так как у него маска колайдера - не даст туда поставить мебель или что либо еще - отображается как красная зона
    public class NoPlaceableZone : MonoBehaviour
    {
        /// <summary>
        /// Layer 11 is the collider mask that placement checks treat as blocked.
        /// </summary>
        private void Start()
        {
            NGUITools.SetLayer(gameObject, 11);
        }
    }
}
