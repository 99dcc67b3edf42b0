/*
 * Builds the Factory asset that Factory.Instance loads. Each art and prefab array is sized from
 * the static data, so an id indexes its entry directly. Register reads StaticDb and sizes each
 * array as the largest key plus one, using MaxKey. It fills the arrays through the small builders
 * (Tank, Turret, Sounds, Bullet, Interactor) and registers the finished asset under
 * "ObjectsFactory" last. StaticDb must already be loaded. The mechs must be built before the
 * turret pass, and the player prefabs before the named-object table that points at them.
 */
using System;
using System.Collections.Generic;
using Core.Weapon;
using LevelObjects;
using LevelObjects.AI;
using MMO.DbProxy.StaticData;
using UnityEngine;
using UnityEngine.StandIn;
using Utils;

namespace GameStart
{
    /// <summary>
    /// The "ObjectsFactory" resource that Factory.Instance loads, as the project's asset would be:
    /// a blank prefab or blank art for every id the static data names (mechs by view id with a
    /// weapon slot of each type, weapons, hats, chests, grades, bullets, interactors; the AI
    /// turret's mech drives its tower; a weapon lying in the level has its pick-up area), the emoji
    /// a player can send, and the prefabs the battle makes by name (the player marked on the
    /// minimap).
    /// </summary>
    public static class ObjectsFactory
    {
        public static void Register()
        {
            StaticDb db = StaticDb.Instance;
            Factory f = Host.CreateAsset<Factory>();

            // Sized by the largest view id, not by the number of vehicles, and every index gets a
            // mech whether a vehicle uses it or not: view ids 0, 2 and 5 give six mechs, Tank0 to
            // Tank5.
            f.m_tanks = new TankView[MaxKey(db.vehicle.Values, v => v.view_id.Value) + 1];
            for (int i = 0; i < f.m_tanks.Length; i++)
                f.m_tanks[i] = Tank("Tank" + i);
            // A turret-placing bullet carries, in its power value, the id of the vehicle it
            // places; that vehicle's view id picks the mech that gets the turret, so this pass
            // must come after m_tanks is filled.
            foreach (StaticData.bullet b in db.bullet.Values)
            {
                if (b.interactor_id.Value == (int)EInteractorType.PLACE_TURRET)
                    Turret(f.m_tanks[db.vehicle[(int)b.power.Value].view_id.Value]);
            }

            f.m_weapons = new WeaponController[MaxKey(db.weapon.Keys, k => (int)k) + 1];
            f.m_bullets = new Transform[MaxKey(db.bullet.Keys, k => (int)k) + 1];
            // Both targeting prefabs are made once and shared by every weapon that uses them.
            SniperTargeting sniper = Host.CreatePrefab<SniperTargeting>("SniperTargeting");
            MinePlaceTargeting mine = Host.CreatePrefab<MinePlaceTargeting>("MinePlaceTargeting");
            foreach (long id in db.weapon.Keys)
            {
                // Weapons are indexed by their own id, so ids absent from the table leave null
                // entries.
                WeaponController weapon = f.m_weapons[id] = Sounds(Host.CreatePrefab<WeaponController>("Weapon" + id));
                weapon.m_viewPref.name = "WeaponView" + id;
                weapon.m_viewPref.m_animationTime = 0.1f;
                StaticData.weapon record = db.weapon[id];
                EBulletType type = (EBulletType)db.bullet[record.bullet_id.Value].bullet_type_id.Value;
                // Only ray bullets make a ray weapon; every other bullet type, mines included,
                // shoots bullets.
                weapon.m_shootType = type == EBulletType.RAY ? EWeaponShootType.RAY : EWeaponShootType.BULLET;
                // Zoom above 1 wins over the bullet type: a mine-laying weapon with zoom 2 still
                // gets the sniper module, and a weapon with neither gets no module.
                weapon.m_targetingPref = record.reticle_zoom.Value > 1 ? sniper : type == EBulletType.MINE ? (TargeringModule)mine : null;
                weapon.m_oneShoot = record.is_consumable.Value != 0;
            }
            foreach (long id in db.bullet.Keys)
                f.m_bullets[id] = Bullet("Bullet" + id);

            f.m_hats = new HatView[MaxKey(db.custom_item.Keys, k => (int)k) + 1];
            // Hats and parachute textures share one id space and one length; each custom item
            // fills exactly one of the two arrays and leaves the other's entry null.
            f.m_parachuteTextures = new Texture[f.m_hats.Length];
            foreach (StaticData.custom_item ci in db.custom_item.Values)
            {
                // A type above zero is a hat; zero or below gives a parachute texture.
                if (ci.type.Value > 0)
                    f.m_hats[ci.id.Value] = Host.CreatePrefab<HatView>("Hat" + ci.id.Value);
                else
                    f.m_parachuteTextures[ci.id.Value] = new Texture();
                // Every custom item, hat or parachute, also gets an icon entry in the list.
                f.m_customitems.Add(new CustomItem { id = ci.id.Value, sprite = new Sprite() });
            }
            foreach (StaticData.vehicle v in db.vehicle.Values)
                f.m_vehicleimages.Add(new LevelObjects.Vehicle { id = v.id.Value, sprite = new Sprite() });
            foreach (StaticData.bundles b in db.bundles.Values)
                f.m_bundleimages.Add(new Bundle { id = b.id.Value, sprite = new Sprite() });

            f.m_boxes = new BoxInfo[MaxKey(db.box.Keys, k => (int)k) + 1];
            // Every index up to the largest box id gets closed and open art, so a box id missing
            // from the table still finds an entry.
            for (int i = 0; i < f.m_boxes.Length; i++)
                f.m_boxes[i] = new BoxInfo { sprite = new Sprite(), openSprite = new Sprite() };
            f.m_grades = new GradeInfo[Enum.GetValues(typeof(EItemGrade)).Length];
            // Names come from casting the index to EItemGrade, so they read as the enum's names
            // only where its values run from 0 to n-1.
            for (int i = 0; i < f.m_grades.Length; i++)
                f.m_grades[i] = new GradeInfo { m_name = ((EItemGrade)i).ToString(), m_color = Color.white };
            f.m_levelIcons = new Sprite[MaxKey(db.exp_info.Keys, k => (int)k) + 1];
            for (int i = 0; i < f.m_levelIcons.Length; i++)
                f.m_levelIcons[i] = new Sprite();

            f.m_interactors = new InteractorView[MaxKey(db.interactor.Keys, k => (int)k) + 1];
            // The interactor id is read directly as its EInteractorType.
            foreach (long id in db.interactor.Keys)
                f.m_interactors[id] = Interactor((EInteractorType)id);

            Player player = Sounds(Host.CreatePrefab<Player>("Player"));
            // The player prefab gets a CharacterController, weapon rays that hit the Hittable
            // layers, the "Player" tag and a white minimap marker that follows its position.
            player.gameObject.AddComponent<CharacterController>();
            player.m_weaponsRayMode = Hittable;
            player.gameObject.tag = "Player";
            UI.MiniMap.SimpleElement marker = player.gameObject.AddComponent<UI.MiniMap.SimpleElement>();
            marker.m_color = Color.white;
            marker.m_updatePos = true;
            ForeignPlayer foreign = Sounds(Host.CreatePrefab<ForeignPlayer>("ForeignPlayer"));
            // The "other player" layer is part of Hittable, which is what lets shots hit other
            // players; the kinematic Rigidbody is moved by code, not by physics.
            foreign.gameObject.layer = LayerMask.NameToLayer("other player");
            foreign.gameObject.AddComponent<CharacterController>();
            foreign.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            string[] emoji = { "smile", "angry", "cry", "cool" };
            f.m_emoji = new EmojiInfo[emoji.Length];
            for (int i = 0; i < emoji.Length; i++)
                f.m_emoji[i] = new EmojiInfo { m_tag = emoji[i], m_sprite = new Sprite(), m_visible2Enamy = true };
            f.m_weaponInLevelView = Host.CreatePrefab<LevelObjects.Weapon>("WeaponInLevel");
            // The trigger collider, scaled with the object to four times its size, is the pick-up
            // area.
            f.m_weaponInLevelView.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            f.m_weaponInLevelView.transform.localScale = new Vector3(4, 4, 4);
            // Prefabs the battle looks up by name; these names must match the ones it asks for.
            f.m_arObjects = new[]
            {
                new ObjectInfo { m_strName = "Player", m_prefab = player.transform },
                new ObjectInfo { m_strName = "ForeignPlayer", m_prefab = foreign.transform },
            };

            // Registered only after every array is filled, so whoever loads the resource finds it
            // complete.
            Host.RegisterResource("ObjectsFactory", f);
        }

        /// <summary>
        /// A mech with one visible weapon slot of each slot type, and the hand slot that holds the
        /// active weapon.
        /// </summary>
        private static TankView Tank(string name)
        {
            TankView tank = Host.CreatePrefab<TankView>(name);
            List<WeaponSlot> slots = new List<WeaponSlot>();
            // Slots are built in this fixed order, which becomes the order of m_weaponSlots rather
            // than the order of the enum's values.
            foreach (EWeaponSlotType type in new[] { EWeaponSlotType.AUTO1, EWeaponSlotType.PISTOL, EWeaponSlotType.MELEE,
                EWeaponSlotType.GRENADE, EWeaponSlotType.ARMOR_HEAD, EWeaponSlotType.ARMOR_BODY, EWeaponSlotType.ITEM, EWeaponSlotType.AUTO2 })
            {
                WeaponSlot slot = new GameObject("Slot" + type, typeof(WeaponSlot)).GetComponent<WeaponSlot>();
                slot.m_type = type;
                slot.m_visual = true;
                // Passing false keeps the local position, so each slot sits at the mech's origin.
                slot.transform.SetParent(tank.transform, false);
                slots.Add(slot);
            }
            tank.m_weaponSlots = slots.ToArray();
            tank.m_activeWeapon = new GameObject("Hand", typeof(WeaponSlot)).GetComponent<WeaponSlot>();
            tank.m_activeWeapon.transform.SetParent(tank.transform, false);
            // The hand is a WeaponSlot too, raised 1.5 units above the mech's origin.
            tank.m_activeWeapon.transform.localPosition = new Vector3(0, 1.5f, 0);
            return tank;
        }

        /// <summary>
        /// The AI turret's mech: its weapon in hand on a tower that turns to the target.
        /// </summary>
        private static void Turret(TankView tank)
        {
            AiTurret turret = tank.gameObject.AddComponent<AiTurret>();
            turret.m_tower = new GameObject("Tower").transform;
            turret.m_tower.SetParent(tank.transform, false);
            // The tower starts where the hand was, and the hand moves under the tower at zero, so
            // the weapon stays in the same place but now turns with the tower.
            turret.m_tower.localPosition = tank.m_activeWeapon.transform.localPosition;
            tank.m_activeWeapon.transform.SetParent(turret.m_tower, false);
            tank.m_activeWeapon.transform.localPosition = Vector3.zero;
            turret.m_animation = new GameObject("Barrel").transform;
            turret.m_animation.SetParent(turret.m_tower, false);
            turret.m_destroyEffect = Host.CreatePrefab<Transform>("TurretExplosion");
            turret.m_attackRadius = 30;
            turret.m_rotateSpeed = 360;
            // Targets are sought with rays against Default only, while the turret's shots use
            // Hittable, which also includes other players.
            turret.m_targetRaycastMask = LayerMask.GetMask("Default");
            turret.m_rayWaponMask = Hittable;
        }

        /// <summary>
        /// The prefab's sounds as the project's prefabs hold them: each on its own AudioSource
        /// with a clip, played when asked.
        /// </summary>
        private static T Sounds<T>(T prefab) where T : Component
        {
            // Passing true includes inactive children, so sounds on disabled objects are set up as
            // well and then switched on.
            foreach (SoundLooper sound in prefab.GetComponentsInChildren<SoundLooper>(true))
            {
                sound.m_source = sound.gameObject.AddComponent<AudioSource>();
                sound.m_randomClips = new[] { new AudioClip() };
                sound.m_loop = false;
                sound.gameObject.SetActive(true);
            }
            // Returns the same prefab, so a call can wrap CreatePrefab in one expression.
            return prefab;
        }

        private static Transform Bullet(string name)
        {
            LevelObjects.Bullet bullet = Host.CreatePrefab<LevelObjects.Bullet>(name);
            // The bullet and both of its explosion effects are marked as pooled objects.
            bullet.gameObject.AddComponent<ObjectInPool>();
            bullet.gameObject.AddComponent<Rigidbody>();
            bullet.m_mask = Hittable;
            bullet.m_explosionEffect.gameObject.AddComponent<ObjectInPool>();
            bullet.m_hitExplosionEffect.gameObject.AddComponent<ObjectInPool>();
            // Returned as a Transform because m_bullets holds Transforms.
            return bullet.transform;
        }

        private static InteractorView Interactor(EInteractorType type)
        {
            InteractorView view = InteractorPrefab(type, "Interactor" + type);
            view.m_effect.gameObject.AddComponent<ObjectInPool>();
            return view;
        }

        private static InteractorView InteractorPrefab(EInteractorType type, string name)
        {
            // Four types get their own view class; every other type, unknown values included, gets
            // the plain InteractorView.
            switch (type)
            {
                case EInteractorType.JUMP: return Host.CreatePrefab<InteractorJump>(name);
                case EInteractorType.SPEED: return Host.CreatePrefab<InteractorModuleMoveSpeed>(name);
                case EInteractorType.MODULE_REPAIR: return Host.CreatePrefab<InteractorModuleRepair>(name);
                case EInteractorType.SHIELD: return Host.CreatePrefab<ShieldInteractorView>(name);
            }
            return Host.CreatePrefab<InteractorView>(name);
        }

        /// <summary>What shots hit: the ground and scenery (Default) and the other players.</summary>
        private static int Hittable
        {
            // Computed again on every read from the two layer names.
            get { return LayerMask.GetMask("Default", "other player"); }
        }

        private static int MaxKey<T>(IEnumerable<T> values, Func<T, int> key)
        {
            // Starting at zero keeps the result at 0 or above: an empty set, or only negative
            // keys, gives 0, so every array sized from it has length at least one.
            int max = 0;
            foreach (T v in values)
                max = Math.Max(max, key(v));
            return max;
        }
    }
}
