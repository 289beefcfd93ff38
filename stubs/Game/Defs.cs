// Stands in for the game: defs, their database, the DefOf classes, and the XML loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;

        public override string ToString()
        {
            return defName;
        }
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defs = new List<T>();

        public static IEnumerable<T> AllDefs
        {
            get
            {
                return defs;
            }
        }

        public static void Add(T def)
        {
            defs.RemoveAll(d => d.defName == def.defName);
            defs.Add(def);
        }

        /// <summary>
        /// Unlike the game's GetNamed, which logs an error and returns null, a missing name with
        /// errorOnFail throws ArgumentException here, so ResolveAll also throws for any DefOf field
        /// whose name matches no loaded def.
        /// </summary>
        public static T GetNamed(string defName, bool errorOnFail = true)
        {
            T def = defs.FirstOrDefault(d => d.defName == defName);
            if (def == null && errorOnFail)
            {
                throw new ArgumentException("No " + typeof(T).Name + " named " + defName);
            }
            return def;
        }
    }

    public enum EntityType { Undefined, Pawn, Building, Structure, BuildingOrnament, Corpse, Item, Filth, Plant, Projectile }
    public enum EntityCategory { Undefined, Pawn, Item, Building, Filth, Plant, Projectile, Ethereal }
    public enum EquipmentType { None, Primary }

    public class RaceProperties
    {
        public bool humanoid;
        public float bodySize = 1f;
        public ThinkTreeDef thinkTree;
    }

    public class CompProperties
    {
        public Type compClass;
        public float powerOutput;
    }

    public class ThingDef : Def
    {
        public Type thingClass = typeof(Thing);
        public EntityType eType;
        public EntityCategory category;
        public RaceProperties race;
        public int maxHealth = 100;
        public float flammability;
        public bool impassable;
        public bool holdsRoof;
        public bool isBed;
        public bool isCrop;
        public bool tradersCarry;
        public EquipmentType equipmentType;
        public float marketValue;
        public int stackLimit = int.MaxValue;
        public List<CompProperties> comps = new List<CompProperties>();

        public float BaseMarketValue
        {
            get
            {
                return marketValue;
            }
        }

        public static ThingDef Named(string defName)
        {
            return DefDatabase<ThingDef>.GetNamed(defName);
        }
    }

    public class PawnKindDef : Def
    {
        public ThingDef race;
        public bool wildSpawn_spawnWild;
        public string backstoryCategory;
        public bool isFighter;
        public float combatPower = 50f;
        public IntRange ageRange = new IntRange(18, 60);

        public static PawnKindDef Named(string defName)
        {
            return DefDatabase<PawnKindDef>.GetNamed(defName);
        }
    }

    public class WeatherDef : Def
    {
        public IntRange durationRange = new IntRange(10000, 20000);

        public static WeatherDef Named(string defName)
        {
            return DefDatabase<WeatherDef>.GetNamed(defName);
        }
    }

    public class BiomeDef : Def
    {
    }

    public class MapConditionDef : Def
    {
        public static MapConditionDef Named(string defName)
        {
            return DefDatabase<MapConditionDef>.GetNamed(defName);
        }
    }

    public class SoundDef : Def
    {
        public static SoundDef Named(string defName)
        {
            return DefDatabase<SoundDef>.GetNamed(defName);
        }
    }

    public class DamageTypeDef : Def
    {
        public int explosionDamage = 10;
        public bool healing;
    }

    public class DesignationDef : Def
    {
    }

    public class ConceptDef : Def
    {
    }

    public class JobDef : Def
    {
        public Type driverClass;
    }

    public class ThinkTreeDef : Def
    {
        public ThinkNode thinkRoot;
    }

    public class ThoughtDef : Def
    {
        public static ThoughtDef Named(string defName)
        {
            return DefDatabase<ThoughtDef>.GetNamed(defName);
        }
    }

    /// <summary>
    /// A map-generation step that runs on every new map.
    /// </summary>
    public class GenstepDef : Def
    {
        public Genstep genstep;
    }

    public abstract class Genstep
    {
        public abstract void Generate();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefOf : Attribute
    {
    }

    /// <summary>
    /// Reads defs from XML: an element's name picks the def class, its children set the fields.
    /// </summary>
    public static class DefLoader
    {
        private static readonly List<Action> crossRefs = new List<Action>();

        public static Type FindType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Type t = assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                ?? assemblies.SelectMany(Types).FirstOrDefault(x => x.Name == name && !x.IsGenericType);
            if (t == null)
            {
                throw new ArgumentException("No type named " + name);
            }
            return t;
        }

        private static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static void LoadFolder(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (XElement el in XDocument.Load(file).Root.Elements())
                {
                    Def def = (Def)Fill(Activator.CreateInstance(FindType(el.Name.LocalName)), el);
                    typeof(DefDatabase<>).MakeGenericType(def.GetType()).GetMethod("Add").Invoke(null, new object[] { def });
                }
            }
        }

        /// <summary>
        /// After every folder is read: references between defs, the DefOf fields, and PostLoad.
        /// </summary>
        public static void ResolveAll()
        {
            crossRefs.ForEach(a => a());
            crossRefs.Clear();
            foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => t.GetCustomAttribute<DefOf>() != null))
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    f.SetValue(null, GetNamed(f.FieldType, f.Name));
                }
            }
            foreach (ThinkTreeDef tree in DefDatabase<ThinkTreeDef>.AllDefs)
            {
                if (tree.thinkRoot != null)
                {
                    tree.thinkRoot.PostLoad();
                }
            }
        }

        private static object GetNamed(Type defType, string name)
        {
            return typeof(DefDatabase<>).MakeGenericType(defType).GetMethod("GetNamed").Invoke(null, new object[] { name, true });
        }

        private static object Fill(object obj, XElement el)
        {
            foreach (XElement child in el.Elements())
            {
                FieldInfo f = obj.GetType().GetField(child.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (f == null)
                {
                    throw new ArgumentException(obj.GetType().Name + " has no field " + child.Name.LocalName);
                }
                object target = obj;
                if (typeof(Def).IsAssignableFrom(f.FieldType))
                {
                    string name = child.Value.Trim();
                    crossRefs.Add(() => f.SetValue(target, GetNamed(f.FieldType, name)));
                }
                else
                {
                    f.SetValue(obj, Convert(f.FieldType, child));
                }
            }
            return obj;
        }

        private static object Convert(Type type, XElement el)
        {
            string text = el.Value.Trim();
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(int))
            {
                return int.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(float))
            {
                return float.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Type))
            {
                return FindType(text);
            }
            if (type == typeof(IntRange))
            {
                string[] parts = text.Split('~');
                return new IntRange(int.Parse(parts[0]), int.Parse(parts[1]));
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (XElement li in el.Elements("li"))
                {
                    if (typeof(Def).IsAssignableFrom(itemType))
                    {
                        int index = list.Count;
                        string name = li.Value.Trim();
                        list.Add(null);
                        crossRefs.Add(() => list[index] = GetNamed(itemType, name));
                    }
                    else
                    {
                        list.Add(Convert(itemType, li));
                    }
                }
                return list;
            }
            XAttribute cls = el.Attribute("Class");
            return Fill(Activator.CreateInstance(cls != null ? FindType(cls.Value) : type), el);
        }
    }

    /// <summary>
    /// The keyed translations: a small table read from XML.
    /// </summary>
    public static class Translator
    {
        public static Dictionary<string, string> keyed = new Dictionary<string, string>();

        public static void Load(string file)
        {
            foreach (XElement el in XDocument.Load(file).Root.Elements())
            {
                keyed[el.Name.LocalName] = el.Value;
            }
        }

        public static string Translate(this string key, params object[] args)
        {
            string text;
            return keyed.TryGetValue(key, out text) ? string.Format(text, args) : key;
        }
    }

    public static class GenText
    {
        /// <summary>
        /// Returns the text unchanged, where the game replaces the markers in it with the pawn's
        /// name and pronouns.
        /// </summary>
        public static string TextAdjustedFor(Pawn p, string text)
        {
            return text;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public class IncidentDef : Def
    {
        public Type workerClass;
        private IncidentWorker worker;
        public IncidentWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = (IncidentWorker)Activator.CreateInstance(workerClass);
                    worker.def = this;
                }
                return worker;
            }
        }

        public static IncidentDef Named(string defName)
        {
            return DefDatabase<IncidentDef>.GetNamed(defName);
        }
    }

    public class FactionDef : Def
    {
        public bool hostile;
        public bool hidden;
        public List<PawnKindDef> pawnKinds = new List<PawnKindDef>();

        public static FactionDef Named(string defName)
        {
            return DefDatabase<FactionDef>.GetNamed(defName);
        }
    }

    [DefOf]
    public static class DamageTypeDefOf
    {
        public static DamageTypeDef Bomb;
        public static DamageTypeDef Flame;
        public static DamageTypeDef Blunt;
        public static DamageTypeDef Bullet;
        public static DamageTypeDef Stab;
        public static DamageTypeDef Cut;
        public static DamageTypeDef Crush;
        public static DamageTypeDef Extinguish;
        public static DamageTypeDef Breakdown;
        public static DamageTypeDef Starvation;
        public static DamageTypeDef HealGlobalInjury;
    }

    [DefOf]
    public static class ThingDefOf
    {
        public static ThingDef CommsConsole;
    }

    [DefOf]
    public static class ConceptDefOf
    {
        public static ConceptDef HomeRegion;
        public static ConceptDef EquippingWeapons;
    }
}

namespace Verse.AI
{
    [DefOf]
    public static class JobDefOf
    {
        public static JobDef Wait;
        public static JobDef Hunt;
        public static JobDef Goto;
    }
}
