using Microsoft.Xna.Framework;

namespace TalbeNor
{
    /// <summary>
    /// A bonus the player flies through: points or time, shown by a spinning clock whose metal
    /// tells its tier.
    /// </summary>
    class Item
    {
        private EItemType m_eItemType;
        private SceneObject m_SceneObject;
        private World m_World;

        public Item()
        {
            m_eItemType = EItemType.EITEM_INVALID;
            m_SceneObject = null;
            m_World = null;
        }

        /// <summary>
        /// Places the item, or places it again as another type: the old model leaves the world.
        /// </summary>
        public bool Init(EItemType eItemType, Vector3 v3fPosition, World world)
        {
            bool bResult = (eItemType != EItemType.EITEM_INVALID);

            if (bResult)
            {
                End();

                m_eItemType = eItemType;
                m_World = world;
                m_SceneObject = new SceneObject();
                bResult = m_SceneObject.Init(world, "Item" + eItemType.ToString(), world.CacheFile(GetModelName(eItemType)));
                if (bResult)
                {
                    m_SceneObject.Position = v3fPosition;
                    m_World.AddDynamicSceneObject(m_SceneObject);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Bronze for the smallest rewards, silver for the middle ones, gold for the largest.
        /// </summary>
        private static string GetModelName(EItemType eItemType)
        {
            string sModelName = "Models\\reloj_plata";
            switch (eItemType)
            {
                case EItemType.EITEM_TIME2:
                case EItemType.EITEM_POINTS50:
                    sModelName = "Models\\reloj_bronce";
                    break;
                case EItemType.EITEM_TIME10:
                case EItemType.EITEM_POINTS250:
                    sModelName = "Models\\reloj_oro";
                    break;
            }
            return sModelName;
        }

        public void End()
        {
            if (m_SceneObject != null)
            {
                m_World.DeleteDynamicSceneObject(m_SceneObject);
                m_SceneObject = null;
            }
        }

        public Vector3 GetPosition()
        {
            return m_SceneObject.Position;
        }

        public EItemType GetItemType()
        {
            return m_eItemType;
        }

        /// <summary>
        /// Spins the clock half a turn a second.
        /// </summary>
        public void Update(float fElapsedSec)
        {
            m_SceneObject.AddRotation(Vector3.UnitY * fElapsedSec * 180.0f);
        }
    }
}
