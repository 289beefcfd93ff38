// Stands in for the game: the Scribe that writes and reads a saved game as XML through ExposeData.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RimWorld;

namespace Verse
{
    public interface IExposable
    {
        void ExposeData();
    }

    public enum LoadSaveMode { Inactive, Saving, LoadingVars }

    public static class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        public static XElement curParent;

        /// <summary>
        /// Writes one object's fields into a new element.
        /// </summary>
        public static XElement Save(string label, IExposable obj)
        {
            XElement el = new XElement(label, new XAttribute("Class", obj.GetType().FullName));
            Run(LoadSaveMode.Saving, el, obj);
            return el;
        }

        /// <summary>
        /// Reads one object's fields back from its element.
        /// </summary>
        public static void Load(XElement el, IExposable obj)
        {
            Run(LoadSaveMode.LoadingVars, el, obj);
        }

        /// <summary>
        /// Rebuilds a saved object of its element's class; a thing is then made whole from its def.
        /// </summary>
        public static IExposable LoadNew(XElement el, params object[] ctorArgs)
        {
            IExposable obj = (IExposable)Activator.CreateInstance(DefLoader.FindType(el.Attribute("Class").Value), ctorArgs);
            Load(el, obj);
            Thing thing = obj as Thing;
            if (thing != null)
            {
                thing.PostMake();
            }
            return obj;
        }

        private static void Run(LoadSaveMode runMode, XElement el, IExposable obj)
        {
            LoadSaveMode oldMode = mode;
            XElement oldParent = curParent;
            mode = runMode;
            curParent = el;
            try
            {
                obj.ExposeData();
            }
            finally
            {
                mode = oldMode;
                curParent = oldParent;
            }
        }

        public static string ToText(object value)
        {
            if (value is IntVec3)
            {
                IntVec3 c = (IntVec3)value;
                return c.x + "," + c.y + "," + c.z;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object FromText(Type type, string text)
        {
            if (type == typeof(IntVec3))
            {
                int[] p = text.Split(',').Select(int.Parse).ToArray();
                return new IntVec3(p[0], p[1], p[2]);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public static class Scribe_Values
    {
        public static void LookValue<T>(ref T value, string label, T defaultValue = default(T), bool forceSave = false)
        {
            // forceSave is ignored, and a value equal to defaultValue is still written; the game
            // skips such a value unless forceSave is set.
            if (Scribe.mode == LoadSaveMode.Saving && value != null)
            {
                Scribe.curParent.Add(new XElement(label, Scribe.ToText(value)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.curParent.Element(label);
                value = el != null ? (T)Scribe.FromText(typeof(T), el.Value) : defaultValue;
            }
        }
    }

    public static class Scribe_Defs
    {
        public static void LookDef<T>(ref T def, string label) where T : Def
        {
            if (Scribe.mode == LoadSaveMode.Saving && def != null)
            {
                Scribe.curParent.Add(new XElement(label, def.defName));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.curParent.Element(label);
                def = el != null ? DefDatabase<T>.GetNamed(el.Value) : null;
            }
        }
    }

    /// <summary>
    /// References to factions, written as the faction's def name.
    /// </summary>
    public static class Scribe_References
    {
        public static void LookReference<T>(ref T refee, string label) where T : class
        {
            // Only factions are handled, and other reference types save nothing; a faction is
            // found by def name as soon as its element is read, while the game saves a load ID and
            // resolves references in a later pass.
            Faction f = refee as Faction;
            if (Scribe.mode == LoadSaveMode.Saving && f != null)
            {
                Scribe.curParent.Add(new XElement(label, f.def.defName));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.curParent.Element(label);
                refee = el != null ? Find.FactionManager.FirstFactionOfDef(FactionDef.Named(el.Value)) as T : null;
            }
        }
    }

    public static class Scribe_Deep
    {
        public static void LookDeep<T>(ref T target, string label, params object[] ctorArgs) where T : IExposable
        {
            if (Scribe.mode == LoadSaveMode.Saving && target != null)
            {
                Scribe.curParent.Add(Scribe.Save(label, target));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.curParent.Element(label);
                if (el == null)
                {
                    return;
                }
                target = (T)Scribe.LoadNew(el, ctorArgs);
            }
        }
    }
}
