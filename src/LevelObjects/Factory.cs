/*
 * A single shared asset holds the prefabs, icons, colors and catalogs that the client spawns and
 * displays from. It is loaded from Resources as "ObjectsFactory" on first access to Instance, or
 * created empty if that load fails. Init then builds three object pools and a name-to-ObjectInfo
 * index. Bullets and effects are taken from pools, while named objects, interactors and tank views
 * are made with Instantiate. The sprite and texture lookups return null for an id that is out of
 * range or unknown, and Cleanup replaces the pools with fresh ones.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Weapon;
using MMO.Client.Unity.World;
using UnityEngine;
using Utils;


namespace LevelObjects
{
    public class Factory : ScriptableObject, IPoolObjectsFactory
    {
        /// <summary>
        /// Id-keyed icon catalogs are scanned linearly by the Get...Sprite methods, so their ids
        /// need not be contiguous or match list positions.
        /// </summary>
        public List<CustomItem> m_customitems = new List<CustomItem>();
        public List<Bundle> m_bundleimages = new List<Bundle>();
        public List<Vehicle> m_vehicleimages = new List<Vehicle>();

        public Color m_myTeamColor;
        public Color m_enemyTeamColor;

        /// <summary>
        /// Source for the name index built in Init; a later entry whose m_strName repeats an
        /// earlier one is logged and skipped.
        /// </summary>
        public ObjectInfo[] m_arObjects;

        /// <summary>
        /// Indexed directly by bullet id in InstanceBullet, which passes the ObjectInPool component
        /// found on the chosen prefab to the bullet pool.
        /// </summary>
        public Transform[] m_bullets;

        public InteractorView[] m_interactors;

        /// <summary>
        /// Slot 0 is the fallback prefab that InstanceTankView uses when a vehicle's view id is
        /// zero, out of range or points at an empty slot.
        /// </summary>
        public TankView[] m_tanks;

        public AudioClip m_audioButton;

        public Transform m_respShieldEffect;

        public WeaponController[] m_weapons;

        public EmojiInfo[] m_emoji;

        public Weapon m_weaponInLevelView;

        public Transform m_hitEffectBody;
        public Transform m_hitEffectHead;

        public Texture[] m_parachuteTextures;

        public HatView[] m_hats;
        public BoxInfo[] m_boxes;
        public GradeInfo[] m_grades;

        public Sprite[] m_levelIcons;

        #region Object pool system

        /// <summary>
        /// Each pool is null until Init runs. The effects pool serves SpawnEffect, the bullets pool
        /// serves InstanceBullet and DumpPoolInfo, and the UI pool is only handed out through
        /// UiPool.
        /// </summary>
        ObjectsPool m_effectsPool;
        ObjectsPool m_bulletsPool;

        ObjectsPool m_uiPool;

        public ObjectsPool UiPool
        {
            get
            {
                return m_uiPool;
            }
        }

        #endregion

        /// <summary>
        /// Filled only in Init; InstanceObject reads it with the indexer, so a name that is not
        /// present throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, ObjectInfo> m_arName2Obj = new Dictionary<string, ObjectInfo>();

        static Factory s_factory = null;

        public static Factory Instance
        {
            get
            {
                // Runs once per cached instance. It loads the asset, falls back to a fresh
                // in-memory Factory, and then builds the pools and the index.
                if (s_factory == null)
                {
                    s_factory = Resources.Load("ObjectsFactory") as Factory;
                    if (s_factory == null)
                    {
                        s_factory = ScriptableObject.CreateInstance<Factory>();
                    }
                    s_factory.Init();
                }
                return s_factory;
            }
        }

        /// <summary>
        /// Called from Instance right after the asset is obtained. The dictionary is never cleared,
        /// so a second call on the same object would log every name as a duplicate.
        /// </summary>
        protected void Init()
        {
            m_effectsPool = new ObjectsPool();
            m_bulletsPool = new ObjectsPool();
            m_uiPool = new ObjectsPool();
            foreach (ObjectInfo obj in m_arObjects)
            {
                // The first entry wins: with two entries named "A", the earlier one is indexed and
                // the later one only produces an error log.
                if (m_arName2Obj.ContainsKey(obj.m_strName))
                {
                    Debug.LogError("Dublicate object name! - " + obj.m_strName);
                    continue;
                }
                m_arName2Obj.Add(obj.m_strName, obj);
            }
        }

        /// <summary>
        /// Calls Cleanup on each pool that exists and then swaps in empty pools, so the factory
        /// stays usable. Callers that cached UiPool before this call keep the old pool.
        /// </summary>
        public void Cleanup()
        {
            if (m_effectsPool != null)
            {
                m_effectsPool.Cleanup();
            }
            if (m_bulletsPool != null)
            {
                m_bulletsPool.Cleanup();
            }
            if (m_uiPool != null)
            {
                m_uiPool.Cleanup();
            }

            m_effectsPool = new ObjectsPool();
            m_bulletsPool = new ObjectsPool();
            m_uiPool = new ObjectsPool();
        }

        public Texture GetParashuteSprite(int pID)
        {
            // Both bounds are checked: with 3 textures, ids 0 to 2 return a texture, while 3 or -1
            // return null.
            if ((m_parachuteTextures.Length > pID) && (pID >= 0))
            {
                return m_parachuteTextures[pID];
            }
            return null;
        }

        public Sprite GetWeaponSprite(int iWeaponId)
        {
            // Same two-sided check against m_weapons; a valid id returns that entry's m_icon.
            if (iWeaponId < 0 || iWeaponId >= m_weapons.Length)
            {
                return null;
            }
            return m_weapons[iWeaponId].m_icon;
        }

        public Sprite GetCustomItemSprite(int iID)
        {
            // Any guarantees that FirstOrDefault finds a match, so its result is dereferenced
            // directly. With duplicate ids, the first entry's sprite is returned.
            if (m_customitems.Any(ci => ci.id == iID))
            {
                return m_customitems.FirstOrDefault(ci => ci.id == iID).sprite;
            }
            return null;
        }

        public Sprite GetBundleSprite(int bID)
        {
            // Same lookup as GetCustomItemSprite, over the bundle list.
            if (m_bundleimages.Any(ci => ci.id == bID))
            {
                return m_bundleimages.FirstOrDefault(ci => ci.id == bID).sprite;
            }
            return null;
        }

        public Sprite GetVehicleSprite(int bID)
        {
            // Same lookup again, over the vehicle list.
            if (m_vehicleimages.Any(ci => ci.id == bID))
            {
                return m_vehicleimages.FirstOrDefault(ci => ci.id == bID).sprite;
            }
            return null;
        }

        /// <summary>
        /// Debug output only. It logs the bullet pool's used count, then every pooled entry that is
        /// null or has no ItemView, and changes nothing.
        /// </summary>
        public void DumpPoolInfo()
        {
            Debug.Log("Count:" + m_bulletsPool.ObjectsUsed);
            foreach (string key in m_bulletsPool.Pool.Keys)
            {
                foreach (ObjectInPool oip in m_bulletsPool.Pool[key])
                {
                    if (oip == null)
                    {
                        Debug.Log("NULLABLE OBJECT FOUND!");
                        continue;
                    }
                    ItemView iv = oip.GetComponent<LevelObjects.ItemView>();
                    if (iv == null)
                    {
                        Debug.Log("LevelObjects.ItemView = null OBJECT FOUND!");
                    }
                }
            }
        }

        public InteractorView InstanceInteractor(int iInteratorId, int iInstanceId, Transform parent)
        {
            // Returns null when the id is at or past the array length or its slot is empty.
            if (m_interactors.Length <= iInteratorId || m_interactors[iInteratorId] == null)
            {
                return null;
            }
            InteractorView iv = GameObject.Instantiate(m_interactors[iInteratorId], parent.position, parent.rotation);
            // Spawned at the parent's pose and then parented, so it keeps that world pose; both
            // ids are written onto the new view.
            iv.transform.parent = parent;
            iv.InstanceId = iInstanceId;
            iv.InteractorId = iInteratorId;
            return iv;
        }

		/// <summary>
		/// Создаёт объект снаряда, возвращает его Transform.
		/// Может использоваться стандартный GameObject.Destroy или делегированное управление
		/// </summary>
        public Transform InstanceBullet(int iBulletId, Vector3 vPos)
        {
            return InstanceBullet(iBulletId, vPos, Quaternion.identity);
        }

		/// <summary>
		/// Создаёт объект снаряда, возвращает его Transform.
		/// Может использоваться стандартный GameObject.Destroy или делегированное управление
		/// </summary>
        public Transform InstanceBullet(int iBulletId, Vector3 vPos, Quaternion qRol)
        {
            //при помощи пула
            return m_bulletsPool.Instantiate(m_bullets[iBulletId].GetComponent<ObjectInPool>(), vPos, qRol).transform;
        }

		/// <summary>
		/// Создаёт объект по имени, возвращает его Transform.
		/// Может использоваться стандартный GameObject.Destroy или делегированное управление
		/// </summary>
        public Transform InstanceObject(string strName, Vector3 vPos)
        {
            return InstanceObject(strName, vPos, Quaternion.identity);
        }

		/// <summary>
		/// Создаёт объект по имени, возвращает его Transform.
		/// Может использоваться стандартный GameObject.Destroy или делегированное управление
		/// </summary>
        public Transform InstanceObject(string strName, Vector3 vPos, Quaternion qRol)
        {
            // An unknown name throws KeyNotFoundException here rather than returning null.
            ObjectInfo oi = m_arName2Obj[strName];
            Transform tr = GameObject.Instantiate(oi.m_prefab, vPos, qRol);
            // The new object is placed under the current Rules object when one exists; otherwise
            // it stays at the scene root.
            if(Game.Instance.Rules != null)
            {
                tr.parent = Game.Instance.Rules.transform;
            }
            return tr;
        }

		/// <summary>
		/// Production effect's object
		/// </summary>
        public ObjectInPool SpawnEffect(string strPrefabName, Transform where)
        {
            ObjectInPool oip = m_effectsPool.Instantiate(strPrefabName, where);
            // GetComponentsInChildren includes the root, so every particle system on the instance
            // is started when it comes out of the pool.
            ParticleSystem[] maArPS = oip.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in maArPS)
            {
                ps.Play();
            }
            return oip;
        }

		/// <summary>
		/// Production effect's object
		/// </summary>
        public ObjectInPool SpawnEffect(Transform prefab, Transform where)
        {
            // Same as the name-based overload, but the pool is given the ObjectInPool component
            // taken from the prefab.
            ObjectInPool oip = m_effectsPool.Instantiate(prefab.GetComponent<ObjectInPool>(), where);
            ParticleSystem[] maArPS = oip.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in maArPS)
            {
                ps.Play();
            }
            return oip;
        }

		/// <summary>
		/// Production effect's object
		/// </summary>
        public ObjectInPool SpawnEffect(Transform prefab, Vector3 vPos, Quaternion qRol, float fNotUseTime)
        {
            ObjectInPool oip = m_effectsPool.Instantiate(prefab.GetComponent<ObjectInPool>(), vPos, qRol);
            ParticleSystem[] maArPS = oip.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in maArPS)
            {
                ps.Play();
            }
            // The longer of the two times wins. A caller time of 2 against a prefab time of 3
            // gives 3, while a caller time of 4 against 3 stays 4.
            if (oip.m_fAvtoDeleteTime > fNotUseTime)
            {
                fNotUseTime = oip.m_fAvtoDeleteTime;
            }
            // SetNoUse is called only for a positive result; if both values are zero or negative,
            // no timer is set here.
            if (fNotUseTime > 0.0f)
            {
                oip.SetNoUse(fNotUseTime);
            }
            return oip;
        }

		/// <summary>
		/// Production TankView
		/// </summary>
        public TankView InstanceTankView(int iId, Transform parent)
        {
            TankView tankViewPerfab = null;
            // The prefab is chosen from the vehicle's view_id in StaticDb, read through .Value.
            int viewId = StaticDb.Instance.vehicle[iId].view_id.Value;
            // A view_id of 0 uses the fallback prefab but switches viewId to the vehicle id for
            // the material choice below. For example, vehicle 2 with view_id 0 gets m_tanks[0] and
            // material slot 2.
            if (viewId == 0)
            {
                viewId = iId;
                tankViewPerfab = m_tanks[0];
            }
            else if (m_tanks.Length <= viewId)
            {
                // An out-of-range or empty slot also falls back to m_tanks[0], and viewId keeps
                // its value for the material step.
                tankViewPerfab = m_tanks[0];
            } else if (m_tanks[viewId] == null)
            {
                tankViewPerfab = m_tanks[0];
            }
            else
            {
                tankViewPerfab = m_tanks[viewId];
            }
            // Created as a child, then its local pose is zeroed so it sits exactly on the parent.
            TankView tv = GameObject.Instantiate(tankViewPerfab, parent.position, parent.rotation, parent);
            tv.transform.localPosition = Vector3.zero;
            tv.transform.localRotation = Quaternion.identity;
            // If the body renderer has a material at viewId, only that one is kept; otherwise all
            // materials stay. With 4 materials and viewId 1, the renderer ends up with just the
            // second material.
            if (viewId < tv.m_bodyRenderer.materials.Length)
            {
                Material mat = tv.m_bodyRenderer.materials[viewId];
                // The array is shrunk to one slot first, so assigning material sets that single
                // element.
                tv.m_bodyRenderer.materials = new Material[1];
                tv.m_bodyRenderer.material = mat;
            }
            return tv;
        }

		/// <summary>
		/// Физическое описание эмоции.
		/// </summary>
        public EmojiInfo? FindEmoji(string tag)
        {
            // Linear scan that returns the first entry whose m_tag matches exactly, or null when
            // none does.
            foreach (EmojiInfo ei in m_emoji)
            {
                if (ei.m_tag == tag)
                {
                    return ei;
                }
            }
            return null;
        }

    } //public class Factory
} //namespace LevelObjects
