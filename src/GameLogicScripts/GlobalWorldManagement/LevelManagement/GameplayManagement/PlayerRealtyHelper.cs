/*
 * Static helpers behind paid cleanup actions for the backyard and the player's house, each with an
 * availability check, a price and the action itself. Every call looks up its manager through the
 * global controller. A missing manager makes the check false, the price zero and the action a
 * no-op. Prices multiply a count of garbage, untrimmed grass or dirt by a per-unit rate and round
 * up. The house rates come from the current house template while the player is inside that house.
 */
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine; 

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement
    {
    public class PlayerRealtyHelper
        {
        public static bool CanRemoveGarbageOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            return outside != null && outside.GetGarbageCount() > 0;
            }
        
        public static int GetPriceToRemoveGarbageOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            if(outside == null)
                return 0;

            int garbageCount = outside.GetGarbageCount();
            // For example, 7 garbage objects cost ceil(18.2) = 19.
            return Mathf.CeilToInt(garbageCount * 2.6f);
            }
        
        public static void RemoveGarbageOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            if(outside != null)
                {
                outside.ClearAllGarbage();
                }
            }
        
        public static bool CanTrimGrassOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            if(outside != null)
                {
                // Grass trimming is offered only once the yard has no garbage left.
                return outside.GetGarbageCount() == 0 && outside.GetNotTrimmedGrassCount() > 0;
                }
            return false;
            }
        
        public static int GetPriceToTrimGrassOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            if(outside == null)
                return 0;

            int notTrimmedTilesCount = outside.GetNotTrimmedGrassCount();
            // For example, 10 untrimmed tiles cost ceil(2.2) = 3.
            return Mathf.CeilToInt(notTrimmedTilesCount * 0.22f);
            }
        
        public static void TrimGrassOnBackyard()
            {
            OutsideSpace.OutsideSpaceManager outside = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.OutsideSpaceManager;
            if(outside != null)
                {
                outside.TrimAllGrass();
                }
            }
        
        public static bool CanRemoveGarbageInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                // Returns true at the first room that holds garbage.
                foreach (var room in rooms)
                    {
                    if (room.GetGarbageCountInThisRoom() > 0)
                        return true;
                    }
                }
            return false;
            }
        
        public static int GetPriceToRemoveGarbageInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            int garbageCount = 0;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                foreach (var room in rooms)
                    {
                    garbageCount += room.GetGarbageCountInThisRoom();
                    }
                }
            
            // This default rate is replaced by the house template's coefficient when the player
            // has a current house and is inside it. At the default rate, 5 garbage objects cost
            // ceil(6.25) = 7.
            float pricePerGarbage = 1.25f;
            RealtyHouseController playerHouse = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerRealtyController.GetCurrentPlayerHouse();
            if(playerHouse != null && playerHouse.IsPlayerInside())
                pricePerGarbage = playerHouse.GetTemplate().AutoRemoveGarbageCoefficient;
            
            // With no house manager the count stays zero, so the price is zero whatever the rate.
            return Mathf.CeilToInt(garbageCount * pricePerGarbage);
            }
        
        public static void RemoveGarbageInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                foreach (var room in rooms)
                    {
                    room.RemoveAllGarbage();
                    }
                
                // Sets the house manager's dirty flag once, after every room has been cleared.
                houseManager.SetDirty(true);
                }
            }
        
        public static bool CanClearDirtInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                foreach (var room in rooms)
                    {
                    // Dirty spots and wall holes count together, so either one alone makes the
                    // action available.
                    if (room.GetDirtySpotsCountInThisRoom() + room.GetWallHolesCountInThisRoom() > 0)
                        return true;
                    }
                }
            return false;
            }
        
        public static int GetPriceToClearDirtInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            int dirtyCount = 0;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                foreach (var room in rooms)
                    {
                    dirtyCount += room.GetDirtySpotsCountInThisRoom() + room.GetWallHolesCountInThisRoom();
                    }
                }
            
            // The same rate rule as for garbage applies: 3 spots and holes at 2.25 cost ceil(6.75)
            // = 7.
            float pricePerDirt = 2.25f;
            RealtyHouseController playerHouse = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerRealtyController.GetCurrentPlayerHouse();
            if(playerHouse != null && playerHouse.IsPlayerInside())
                pricePerDirt = playerHouse.GetTemplate().AutoClearDirtCoefficient;

            return Mathf.CeilToInt(dirtyCount * pricePerDirt);
            }
        
        public static void ClearDirtInHouse()
            {
            HouseManager houseManager = GlobalWorldController.Instance.LevelManager.GameplayManager.HouseManager;
            if(houseManager != null)
                {
                var rooms = houseManager.GetAllRooms();
                foreach (var room in rooms)
                    {
                    // Clears spots and holes together, matching what the check and the price
                    // count.
                    room.ClearAllDirtySpotsAndWallHoles();
                    }
                
                houseManager.SetDirty(true);
                }
            }
        }
}
