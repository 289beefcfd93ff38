// The start: plays the game's part. It loads the defs, makes the map from a map file, runs the
// commands in order and prints what happens, then the map.
using System;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: MAPFILE [incident DEFNAME | tick N | choose K | down FACTIONDEF | save FILE | load FILE]...");
            return 2;
        }
        GameLoader.LoadDefs(Path.Combine(AppContext.BaseDirectory, "DalbeVo.dll"));
        GameLoader.NewMap(args[0]);
        for (int i = 1; i + 1 < args.Length && UnityEngine.Application.loadedLevel == null; i += 2)
        {
            Console.WriteLine("> " + args[i] + " " + args[i + 1]);
            switch (args[i])
            {
                case "incident":
                    Console.WriteLine("returned " + IncidentDef.Named(args[i + 1]).Worker.TryExecute(new IncidentParms()));
                    break;
                case "tick":
                    for (int n = int.Parse(args[i + 1]); n > 0; n--)
                    {
                        Find.Map.DoTick();
                    }
                    break;
                case "choose":
                    Find.UIMapRoot.layers.Choose(int.Parse(args[i + 1]));
                    break;
                case "save":
                    GameLoader.SaveGame(args[i + 1]);
                    Console.WriteLine("saved " + args[i + 1]);
                    break;
                case "load":
                    GameLoader.LoadGame(args[i + 1]);
                    break;
                case "down":
                    GameLoader.DownFaction(args[i + 1]);
                    break;
                default:
                    Console.WriteLine("unknown command " + args[i]);
                    return 2;
            }
        }
        PrintMap();
        return 0;
    }

    private static void PrintMap()
    {
        Console.WriteLine("== tick " + Find.Map.ticksGame + ", weather " + Find.WeatherManager.curWeather.defName + ", camera shakes " + Find.CameraMap.shaker.shakes);
        foreach (string draw in UnityEngine.Graphics.drawnThisFrame)
        {
            Console.WriteLine("drawn: " + draw);
        }
        foreach (Thing t in Find.Map.things)
        {
            string line = t.Label + (t.InfoStringAddon != null ? " " + t.InfoStringAddon : "") + " at " + t.Position;
            line += t.stackCount > 1 ? " x" + t.stackCount : "";
            line += t.forbidden ? " forbidden" : "";
            line += t.Faction != null ? ", faction " + t.Faction.def.defName : "";
            line += t.health < t.def.maxHealth ? ", health " + t.health + "/" + t.def.maxHealth : "";
            line += Find.DesignationManager.designations.Any(d => d.target == t) ? ", designated" : "";
            Pawn p = t as Pawn;
            if (p != null)
            {
                line += " (" + p.def.defName + ", " + p.gender + ", age " + p.ageTracker.age + ")";
                line += p.IsPrisonerOfColony ? ", prisoner" : "";
                line += p.Downed ? ", downed" : "";
                line += ", sanity " + p.MindState.Sanity;
                line += p.MindState.duty != null ? ", duty " + p.MindState.duty.type : "";
                line += p.jobs.curJob != null ? ", job " + p.jobs.curJob.def.defName : "";
                line += ", rest " + p.rest.Rest.CurLevel + ", food " + p.food.Food.CurLevel.ToString("0");
                line += p.healthTracker.bodyModel.injuries.Count > 0 ? ", injuries " + string.Join(" ", p.healthTracker.bodyModel.injuries.Select(i => i.damage + (i.isOld ? " old" : "") + (i.isTreated ? " treated@" + i.treatmentQuality : ""))) : "";
                line += p.psychology.thoughts.thoughts.Count > 0 ? ", thoughts " + string.Join(" ", p.psychology.thoughts.thoughts.Select(th => th.def.defName)) : "";
            }
            Console.WriteLine(line);
        }
    }
}
