// Stands in for the game: things, their spawning, damage, explosions, projectiles and drop pods.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum DestroyMode { Vanish, Kill }
    public enum ThingPlaceMode { Direct }
    public enum BodyPartDepth { Inside, Outside }

    public class BodyPartDamageInfo
    {
        public object part;
        public BodyPartDepth? depth;

        public BodyPartDamageInfo(object part, BodyPartDepth? depth)
        {
            this.part = part;
            this.depth = depth;
        }
    }

    public struct DamageInfo
    {
        public DamageTypeDef Def;
        public int Amount;
        public Thing Instigator;
        public Vector3 Direction;
        public BodyPartDamageInfo Part;

        public DamageInfo(DamageTypeDef def, int amount, Thing instigator = null, BodyPartDamageInfo part = null, ThingDef source = null)
        {
            Def = def;
            Amount = amount;
            Instigator = instigator;
            Part = part;
            Direction = new Vector3();
        }

        public DamageInfo(DamageTypeDef def, int amount, Thing instigator, Vector3 direction, ThingDef source = null)
        {
            Def = def;
            Amount = amount;
            Instigator = instigator;
            Part = null;
            Direction = direction;
        }
    }

    public class Thing : IExposable
    {
        private static int nextId;
        public int thingIDNumber = nextId++;
        public ThingDef def;
        public int stackCount = 1;
        public int health;
        public bool forbidden;
        public bool burning;
        private Faction factionInt;
        private IntVec3 positionInt = IntVec3.Invalid;
        private bool spawned;
        private bool destroyed;

        public bool Spawned
        {
            get
            {
                return spawned;
            }
        }

        public bool Destroyed
        {
            get
            {
                return destroyed;
            }
        }

        public Faction Faction
        {
            get
            {
                return factionInt;
            }
        }

        public bool Flammable
        {
            get
            {
                return def.flammability > 0f;
            }
        }

        public virtual string Label
        {
            get
            {
                return def.label;
            }
        }

        public virtual string InfoStringAddon
        {
            get
            {
                return null;
            }
        }

        public Vector3 DrawPos
        {
            get
            {
                return Position.ToVector3Shifted();
            }
        }

        public IntVec3 Position
        {
            get
            {
                return positionInt;
            }
            set
            {
                if (spawned)
                {
                    Find.ThingGrid.ThingsListAt(positionInt).Remove(this);
                    Find.ThingGrid.ThingsListAt(value).Add(this);
                }
                positionInt = value;
            }
        }

        public virtual void PostMake()
        {
        }

        public virtual void SpawnSetup()
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void Draw()
        {
        }

        public void SetFactionDirect(Faction f)
        {
            factionInt = f;
        }

        public virtual void ExposeData()
        {
            Scribe_Defs.LookDef(ref def, "def");
            Scribe_Values.LookValue(ref thingIDNumber, "id");
            Scribe_Values.LookValue(ref positionInt, "pos");
            Scribe_Values.LookValue(ref stackCount, "stackCount", 1);
            Scribe_Values.LookValue(ref health, "health");
            Scribe_Values.LookValue(ref forbidden, "forbidden");
            Scribe_References.LookReference(ref factionInt, "faction");
        }

        public void AddToMap(IntVec3 c)
        {
            positionInt = c;
            spawned = true;
            Find.Map.things.Add(this);
            Find.ThingGrid.ThingsListAt(c).Add(this);
            if (def.impassable)
            {
                Find.Map.Notify_PassabilityChanged();
            }
        }

        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            if (spawned)
            {
                spawned = false;
                Find.Map.things.Remove(this);
                Find.ThingGrid.ThingsListAt(positionInt).Remove(this);
                Find.DesignationManager.designations.RemoveAll(d => d.target == this);
                if (def.impassable)
                {
                    Find.Map.Notify_PassabilityChanged();
                }
            }
        }

        public void TakeDamage(DamageInfo dinfo)
        {
            if (!destroyed)
            {
                PostApplyDamage(dinfo);
            }
        }

        /// <summary>
        /// Lowers health by the damage; at zero the thing is destroyed.
        /// </summary>
        public virtual void PostApplyDamage(DamageInfo dinfo)
        {
            health -= dinfo.Amount;
            if (health <= 0)
            {
                Destroy(DestroyMode.Kill);
            }
        }

        public override string ToString()
        {
            return Label;
        }
    }

    public abstract class ThingComp
    {
        public ThingWithComponents parent;
        public CompProperties props;

        public virtual void Initialize()
        {
        }
    }

    public class ThingWithComponents : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();

        public override void PostMake()
        {
            foreach (CompProperties props in def.comps)
            {
                ThingComp comp = (ThingComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comp.props = props;
                comp.Initialize();
                comps.Add(comp);
            }
        }

        public T GetComp<T>() where T : ThingComp
        {
            return comps.OfType<T>().FirstOrDefault();
        }
    }

    public class Building : ThingWithComponents
    {
    }

    public class AttachableThing : Thing
    {
        public Thing parent;
    }

    public interface SizeReporter
    {
        float CurrentSize();
    }

    public struct TargetPack
    {
        public Thing thing;
        public IntVec3 cell;
        private bool hasCell;

        public TargetPack(IntVec3 c)
        {
            thing = null;
            cell = c;
            hasCell = c.IsValid;
        }

        public TargetPack(Thing t)
        {
            thing = t;
            cell = IntVec3.Invalid;
            hasCell = false;
        }

        public static readonly TargetPack Invalid = new TargetPack(IntVec3.Invalid);

        public Thing Thing
        {
            get
            {
                return thing;
            }
        }

        public IntVec3 Loc
        {
            get
            {
                return thing != null ? thing.Position : cell;
            }
        }

        public bool IsValid
        {
            get
            {
                return thing != null || hasCell;
            }
        }

        public static implicit operator TargetPack(Thing t)
        {
            return new TargetPack(t);
        }

        public static implicit operator TargetPack(IntVec3 c)
        {
            return new TargetPack(c);
        }

        public override string ToString()
        {
            return thing != null ? thing.Label + " at " + thing.Position : cell.ToString();
        }
    }

    /// <summary>
    /// Flies to its target cell, a few ticks a cell, then calls Impact there.
    /// </summary>
    public class Projectile : ThingWithComponents
    {
        protected Thing launcher;
        protected IntVec3 destination;
        protected int ticksToImpact;

        public void Launch(Thing launcher, TargetPack targ, Thing equipment = null)
        {
            this.launcher = launcher;
            destination = targ.Loc;
            ticksToImpact = Math.Max(1, (int)Math.Sqrt((destination - Position).LengthHorizontalSquared) * 3);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.LookValue(ref destination, "destination");
            Scribe_Values.LookValue(ref ticksToImpact, "ticksToImpact");
        }

        public override void Tick()
        {
            if (--ticksToImpact > 0)
            {
                return;
            }
            if (!destination.InBounds())
            {
                Destroy();
                return;
            }
            Position = destination;
            Impact(null);
        }

        protected virtual void Impact(Thing hitThing)
        {
            Destroy();
        }
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            // The stuff argument is ignored here, while the game's ThingMaker gives the new thing
            // that stuff.
            Thing t = (Thing)Activator.CreateInstance(def.thingClass);
            t.def = def;
            t.health = def.maxHealth;
            t.PostMake();
            return t;
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing t, IntVec3 c, IntRot rot = default(IntRot))
        {
            if (!c.InBounds())
            {
                Log.Error("Tried to spawn " + t.Label + " out of bounds at " + c);
                return t;
            }
            t.AddToMap(c);
            t.SpawnSetup();
            return t;
        }

        public static Thing Spawn(ThingDef def, IntVec3 c)
        {
            return Spawn(ThingMaker.MakeThing(def), c);
        }
    }

    public static class GenPlace
    {
        public static bool TryPlaceThing(Thing t, IntVec3 c, ThingPlaceMode mode)
        {
            GenSpawn.Spawn(t, c);
            return t.Spawned;
        }
    }

    public static class FilthMaker
    {
        public static bool MakeFilth(IntVec3 c, ThingDef def, string source)
        {
            return MakeFilth(c, def, 1);
        }

        /// <summary>
        /// Filth on a cell that already holds some of its kind thickens it instead.
        /// </summary>
        public static bool MakeFilth(IntVec3 c, ThingDef def, int count = 1)
        {
            if (!c.Standable())
            {
                return false;
            }
            Thing existing = Find.ThingGrid.ThingsListAt(c).FirstOrDefault(t => t.def == def);
            if (existing != null)
            {
                existing.stackCount += count;
                return true;
            }
            Thing filth = ThingMaker.MakeThing(def);
            filth.stackCount = count;
            GenSpawn.Spawn(filth, c);
            return true;
        }
    }

    public static class GenExplosion
    {
        /// <summary>
        /// Every thing within the radius takes the damage type's explosion damage once.
        /// </summary>
        public static void DoExplosion(IntVec3 center, float radius, DamageTypeDef type, Thing instigator, SoundDef sound = null, ThingDef projectile = null)
        {
            Log.Report("EXPLOSION: " + type.defName + " radius " + radius + " at " + center);
            List<Thing> hit = GenRadial.RadialCellsAround(center, radius).SelectMany(c => Find.ThingGrid.ThingsListAt(c)).Distinct().ToList();
            foreach (Thing t in hit)
            {
                t.TakeDamage(new DamageInfo(type, type.explosionDamage, instigator));
            }
        }
    }

    public static class ForbidUtility
    {
        public static void SetForbidden(this Thing t, bool value, bool warnOnFail = true)
        {
            t.forbidden = value;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public class CompPowerTrader : ThingComp
    {
        public float powerOutput;

        public override void Initialize()
        {
            powerOutput = props.powerOutput;
        }
    }

    public class Building_Door : Building
    {
    }

    public class Building_PowerPlant : Building
    {
    }

    public static class FireUtility
    {
        public static bool CanEverAttachFire(Thing t)
        {
            return t.Flammable;
        }

        public static void TryIgnite(Thing t, float size)
        {
            // Only sets a flag and ignores size, while the game's TryIgnite starts a fire of that
            // size on the thing.
            t.burning = true;
        }

        public static bool IsBurning(Thing t)
        {
            return t.burning;
        }
    }

    public class DropPodInfo : IExposable
    {
        public List<Thing> containedThings = new List<Thing>();
        public int openDelay = 110;
        public bool leaveSlag;

        public Thing SingleContainedThing
        {
            set
            {
                containedThings.Add(value);
            }
        }

        public void ExposeData()
        {
            Scribe_Values.LookValue(ref openDelay, "openDelay");
            int count = containedThings.Count;
            Scribe_Values.LookValue(ref count, "count");
            for (int i = 0; i < count; i++)
            {
                Thing t = i < containedThings.Count ? containedThings[i] : null;
                Scribe_Deep.LookDeep(ref t, "contained" + i);
                if (i >= containedThings.Count)
                {
                    containedThings.Add(t);
                }
            }
        }
    }

    /// <summary>
    /// Lands holding its things, and after its open delay puts them on the map.
    /// </summary>
    public class DropPod : Thing
    {
        public DropPodInfo info;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Deep.LookDeep(ref info, "info");
        }

        public override void Tick()
        {
            if (--info.openDelay > 0)
            {
                return;
            }
            foreach (Thing t in info.containedThings)
            {
                GenSpawn.Spawn(t, GenCellFinder.RandomStandableClosewalkCellNear(Position, 1));
            }
            Destroy();
        }
    }

    public static class DropPodUtility
    {
        public static void MakeDropPodAt(IntVec3 c, DropPodInfo info)
        {
            DropPod pod = (DropPod)ThingMaker.MakeThing(ThingDef.Named("DropPod"));
            pod.info = info;
            GenSpawn.Spawn(pod, c);
        }

        public static void DropThingsNear(IntVec3 c, IEnumerable<Thing> things, int openDelay, bool canRoofPunch, bool leaveSlag)
        {
            foreach (Thing t in things.ToList())
            {
                DropPodInfo info = new DropPodInfo { openDelay = openDelay, leaveSlag = leaveSlag };
                info.SingleContainedThing = t;
                MakeDropPodAt(GenCellFinder.RandomStandableClosewalkCellNear(c, 3), info);
            }
        }
    }

    public static class MoteMaker
    {
        public static void TryThrowMicroSparks(Vector3 loc)
        {
            // Writes a log line instead of spawning a spark mote as the game does.
            Log.Report("MOTE: micro sparks at " + loc);
        }
    }
}
