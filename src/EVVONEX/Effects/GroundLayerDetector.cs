/*
 * Tracks which kind of ground lies under this object; AudioPlayer reads the result through
 * TerrainType. Unless Paused, each frame casts a ray 2 units straight down against the ground
 * layer mask. When the hit object's tag differs from the last one seen, the new tag is mapped to a
 * TerrainType.
 */
using UnityEngine;
using _Scripts.Enums;

namespace EVVONEX.Effects
{
    public class GroundLayerDetector : MonoBehaviour
    {
        [SerializeField] private LayerMask _groundlayer;
        private string _groundTag;
        private TerrainType _terrainType;
        public TerrainType TerrainType => _terrainType;
        public bool Paused;
        private void Update()
        {
            if (Paused)
                return;
            GetTerrain();
        }

        private void GetTerrain()
        {
            RaycastHit2D raycastHit2D = Physics2D.Raycast(transform.position, Vector2.down, 2.0f, _groundlayer);
            // A frame with no hit leaves the cached tag and type untouched, so the last terrain is
            // kept while nothing is within range below. The tag comparison avoids redoing the
            // mapping every frame on the same ground.
            if (raycastHit2D && !raycastHit2D.transform.CompareTag(_groundTag))
            {
                _groundTag = raycastHit2D.transform.tag;
                _terrainType = GetTerrainType(_groundTag);
            }
        }

        /// <summary>
        /// Several tags share a type; for example, both "Dirt" and "DestructableBlocks" give DIRT,
        /// and any tag not listed falls back to SNOW.
        /// </summary>
        private TerrainType GetTerrainType(string groundTag)
        {
            switch (groundTag)
            {
                case "Snow":
                    return TerrainType.SNOW;
                case "Platform":
                    return TerrainType.PLATFORM;
                case "Dirt":
                    return TerrainType.DIRT;
                case "DestructableBlocks":
                    return TerrainType.DIRT;
                case "Movable":
                    return TerrainType.MOVABLE;
                case "MovablePlatform":
                    return TerrainType.PLATFORM;
                case "Ice":
                    return TerrainType.ICE;
                case "Troncho":
                    return TerrainType.TRONCHO;
                case "TronchoPlatform":
                    return TerrainType.LAB_PLATFORM;
                case "BellHouse":
                    return TerrainType.BELL_HOUSE;
                case "WorkShop":
                    return TerrainType.WORKSHOP;
                case "Laboratory":
                    return TerrainType.LAB;
                case "LabPlatform":
                    return TerrainType.LAB_PLATFORM;
                case "LabPlatform2":
                    return TerrainType.LAB_PLATFORM2;
                case "Laboratory2":
                    return TerrainType.LAB2;
                default:
                    return TerrainType.SNOW;
                    
            }
        }
    }
}
