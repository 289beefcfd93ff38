// Stands in for the game: incidents and the game's own workers, factions, letters,
// messages, the log, dialogs, designations, sounds and drawing helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using RimWorld.SquadAI;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public enum RaidStyle { ShortPrepare, Siege, ImmediateAttack, EdgeWalkIn }
    public enum PawnsArriveMode { EdgeWalkIn, EdgeWalkInGroups, EdgeDrop, CenterDrop }

    public class IncidentParms
    {
        public float points;
        public Faction faction;
        public RaidStyle raidStyle;
        public PawnsArriveMode raidArrivalMode;
        public IntVec3 spawnCenter = IntVec3.Invalid;
    }

    public class IncidentWorker
    {
        public IncidentDef def;

        public virtual bool TryExecute(IncidentParms parms)
        {
            return false;
        }
    }

    public class Faction
    {
        public FactionDef def;
        public string name;

        public static Faction OfColony
        {
            get
            {
                return Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Colony"));
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class FactionUtility
    {
        /// <summary>
        /// Two different factions are hostile when either's def is; none is hostile to no faction.
        /// Asked of no faction, it fails, as a call on a missing object does.
        /// </summary>
        public static bool IsHostileToward(this Faction a, Faction b)
        {
            return b != null && a != b && (a.def.hostile || b.def.hostile);
        }
    }

    public class FactionManager
    {
        public List<Faction> AllFactions = new List<Faction>();

        public Faction FirstFactionOfDef(FactionDef def)
        {
            return AllFactions.FirstOrDefault(f => f.def == def);
        }
    }

    /// <summary>
    /// Enemies or friends of parms.faction worth parms.points,
    /// arriving as parms.raidArrivalMode says.
    /// </summary>
    public class IncidentWorker_Raid : IncidentWorker
    {
        protected virtual void ResolveRaidStyle(IncidentParms parms)
        {
        }

        protected virtual string GetGameEventText(IncidentParms parms)
        {
            return "Raid";
        }

        protected virtual StateGraph GetSquadBrainStateGraph(ref IncidentParms parms)
        {
            return GraphMaker.AssaultColonyGraph(parms.faction);
        }

        protected virtual bool TryResolveRaidFaction(IncidentParms parms)
        {
            if (parms.faction == null)
            {
                parms.faction = Find.FactionManager.AllFactions.Where(f => f.IsHostileToward(Faction.OfColony) && !f.def.hidden).RandomElement();
            }
            return parms.faction != null;
        }

        protected virtual void ResolveRaidPoints(IncidentParms parms)
        {
            if (parms.points <= 0f)
            {
                parms.points = 200f;
            }
        }

        protected virtual void ResolveRaidSpawnCenter(IncidentParms parms)
        {
            if (parms.raidArrivalMode == PawnsArriveMode.CenterDrop)
            {
                parms.spawnCenter = GenCellFinder.RandomStandableClosewalkCellNear(new IntVec3(Find.Map.Size.x / 2, 0, Find.Map.Size.z / 2), 8);
            }
            else
            {
                parms.spawnCenter = RCellFinder.RandomPawnEntryCell();
            }
        }

        protected virtual GameEventType GetGameEventType()
        {
            return GameEventType.BadUrgent;
        }

        public override bool TryExecute(IncidentParms parms)
        {
            ResolveRaidPoints(parms);
            if (!TryResolveRaidFaction(parms))
            {
                return false;
            }
            ResolveRaidStyle(parms);
            ResolveRaidSpawnCenter(parms);
            List<Pawn> pawns = PawnGroupMaker.GenerateArrivingPawns(parms, parms.faction, true).ToList();
            if (parms.raidArrivalMode == PawnsArriveMode.CenterDrop || parms.raidArrivalMode == PawnsArriveMode.EdgeDrop)
            {
                DropPodUtility.DropThingsNear(parms.spawnCenter, pawns.Cast<Thing>(), 100, true, false);
            }
            else
            {
                foreach (Pawn p in pawns)
                {
                    GenSpawn.Spawn(p, GenCellFinder.RandomStandableClosewalkCellNear(parms.spawnCenter, 8));
                }
            }
            Find.History.AddGameEvent(GetGameEventText(parms) + ": " + pawns.Count + " pawns of " + parms.faction.name + " (" + parms.points + " points, " + parms.raidArrivalMode + ")", GetGameEventType(), true, parms.spawnCenter);
            BrainMaker.MakeNewBrain(parms.faction, GetSquadBrainStateGraph(ref parms), pawns);
            return true;
        }
    }

    public class IncidentWorker_RaidEnemy : IncidentWorker_Raid
    {
        protected override string GetGameEventText(IncidentParms parms)
        {
            return "Enemy raid";
        }
    }

    public class IncidentWorker_RaidFriendly : IncidentWorker_Raid
    {
        protected override string GetGameEventText(IncidentParms parms)
        {
            return "Friendly help";
        }

        protected override StateGraph GetSquadBrainStateGraph(ref IncidentParms parms)
        {
            return new StateGraph("AssistColony");
        }

        protected override GameEventType GetGameEventType()
        {
            return GameEventType.Good;
        }
    }

    /// <summary>
    /// A group of a non-hostile faction that walks in at an entry cell.
    /// </summary>
    public class IncidentWorker_NeutralGroup : IncidentWorker
    {
        protected bool TryResolveParms(IncidentParms parms)
        {
            if (parms.faction == null)
            {
                parms.faction = Find.FactionManager.AllFactions.Where(f => !f.IsHostileToward(Faction.OfColony) && f != Faction.OfColony && !f.def.hidden).RandomElement();
            }
            if (parms.points <= 0f)
            {
                parms.points = 300f;
            }
            parms.spawnCenter = RCellFinder.RandomPawnEntryCell();
            return parms.faction != null && parms.spawnCenter.IsValid;
        }

        protected List<Pawn> SpawnPawns(IncidentParms parms)
        {
            List<Pawn> pawns = PawnGroupMaker.GenerateArrivingPawns(parms, parms.faction, false).ToList();
            foreach (Pawn p in pawns)
            {
                GenSpawn.Spawn(p, GenCellFinder.RandomStandableClosewalkCellNear(parms.spawnCenter, 3));
            }
            return pawns;
        }
    }

    /// <summary>
    /// Kills every crop plant on the map.
    /// </summary>
    public class IncidentWorker_CropBlight : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            List<Thing> crops = Find.Map.things.Where(t => t.def.isCrop).ToList();
            crops.ForEach(t => t.Destroy(DestroyMode.Kill));
            Find.History.AddGameEvent("Blight: " + crops.Count + " crop plants died.", GameEventType.BadNonUrgent, true);
            return true;
        }
    }

    public class IncidentWorker_TraderArrival : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            // Only records an event here and creates no trade ship, unlike the game, where a
            // trader arrival makes a passing ship the player can trade with.
            Find.History.AddGameEvent("A trade ship is in range: " + def.label + ".", GameEventType.Good, true);
            return true;
        }
    }
}

namespace Verse
{
    using RimWorld;

    public enum GameEventType { Good, Neutral, BadNonUrgent, BadUrgent, Mentioned, Raid, RaidArrived, Negative, Positive, PositiveEvent, General, Health, Misc, Birthday, Conflict, Disaster, Combat, AreaFired }

    public class GameEvent
    {
        public string text;
        public GameEventType type;
        public TargetPack target;
    }

    public class History
    {
        public List<GameEvent> events = new List<GameEvent>();
        public List<string> messages = new List<string>();

        public void AddGameEvent(string text, GameEventType type, bool urgent, string debugText)
        {
            AddGameEvent(text, type, urgent, TargetPack.Invalid, debugText);
        }

        /// <summary>
        /// The urgent and debugText arguments are ignored in this stub. The event is only stored in
        /// events and logged, whereas the game raises a letter the player sees.
        /// </summary>
        public void AddGameEvent(string text, GameEventType type, bool urgent = false, TargetPack target = default(TargetPack), string debugText = "")
        {
            events.Add(new GameEvent { text = text, type = type, target = target });
            Log.Report("LETTER (" + type + "): " + text + (target.IsValid ? " [" + target + "]" : ""));
        }
    }

    public static class Messages
    {
        /// <summary>
        /// The text is only kept in History.messages and logged, whereas the game shows it on
        /// screen for a while.
        /// </summary>
        public static void Message(string text)
        {
            Find.History.messages.Add(text);
            Log.Report("MESSAGE: " + text);
        }
    }

    /// <summary>
    /// The game's log and the stand-in's printout: each line goes to the console and is kept.
    /// </summary>
    public static class Log
    {
        public static List<string> lines = new List<string>();

        public static void Report(string text)
        {
            string line = Regex.Replace(text, " {2,}", " ").Trim();
            lines.Add(line);
            Console.WriteLine(line);
        }

        public static void Warning(string text)
        {
            Report("WARNING: " + text);
        }

        public static void Error(string text)
        {
            Report("ERROR: " + text);
        }
    }

    public class Layer
    {
    }

    public class DiaOption
    {
        public string text;
        public Action action;
        public bool resolveTree;

        public DiaOption(string text)
        {
            this.text = text;
        }
    }

    public class DiaNode
    {
        public string text;
        public List<DiaOption> options = new List<DiaOption>();

        public DiaNode(string text)
        {
            this.text = text;
        }
    }

    public class Dialog_NodeTree : Layer
    {
        public DiaNode node;

        public Dialog_NodeTree(DiaNode node)
        {
            this.node = node;
        }
    }

    /// <summary>
    /// The open layers; a dialog is printed as it opens.
    /// </summary>
    public class WindowStack : Collection<Layer>
    {
        protected override void InsertItem(int index, Layer item)
        {
            base.InsertItem(index, item);
            Dialog_NodeTree dialog = item as Dialog_NodeTree;
            DiaNode node = dialog != null ? dialog.node : null;
            if (node != null)
            {
                Log.Report("DIALOG: " + node.text);
                for (int i = 0; i < node.options.Count; i++)
                {
                    Log.Report("  option " + (i + 1) + ": " + node.options[i].text);
                }
            }
        }

        /// <summary>
        /// Option k (from 1) of the top dialog: its action runs, then the dialog closes where
        /// resolveTree says so.
        /// </summary>
        public void Choose(int k)
        {
            Dialog_NodeTree dialog = this.OfType<Dialog_NodeTree>().LastOrDefault();
            if (dialog == null || k < 1 || k > dialog.node.options.Count)
            {
                Log.Error("No dialog option " + k);
                return;
            }
            DiaOption option = dialog.node.options[k - 1];
            Log.Report("CHOSEN: " + option.text);
            if (option.action != null)
            {
                option.action();
            }
            if (option.resolveTree)
            {
                Remove(dialog);
            }
        }
    }

    public class UIMapRoot
    {
        public WindowStack layers = new WindowStack();
    }

    public class Designation
    {
        public Thing target;
        public DesignationDef def;
    }

    public class DesignationManager
    {
        public List<Designation> designations = new List<Designation>();

        public Designation DesignationOn(Thing t, DesignationDef def)
        {
            return designations.FirstOrDefault(d => d.target == t && d.def == def);
        }

        public void RemoveDesignation(Designation d)
        {
            designations.Remove(d);
        }
    }

    public static class Altitudes
    {
        public static readonly Vector3 AltIncVect = new Vector3(0f, 0.05f, 0f);
    }

    public static class Gen
    {
        public static Quaternion ToQuat(float angle)
        {
            return new Quaternion { angle = angle };
        }
    }
}

namespace Verse.Sound
{
    public static class SoundStarter
    {
        /// <summary>
        /// Logs the def's defName and plays nothing, whereas the game plays the sound once at the
        /// camera.
        /// </summary>
        public static void PlayOneShotOnCamera(this SoundDef def)
        {
            Log.Report("SOUND: " + def.defName);
        }
    }
}
