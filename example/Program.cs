/*
 * The start: plays the host game's part and no more. It loads the mod's Defs/, adds the game defs
 * that a layout uses, binds DefOfs, runs the startup classes (so HarmonyInit patches), builds the
 * map from a layout file (format in the README), holds the modifier key when asked, then drags one
 * tool over every cell and prints the markers drawn, the rejected cells and the map afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DesignatorPlus;
using RimWorld;
using UnityEngine;
using Verse;

public static class Host
{
    /// <summary>
    /// Layout characters and the defs they stand for. Start adds each def to DefDatabase, Load
    /// reads this table from character to def and Show reads it back from def to character. 'c' and
    /// 'g' are keys of their own; any other lowercase letter folds to its uppercase key.
    /// </summary>
    private static readonly Dictionary<char, ThingDef> s_defs = new Dictionary<char, ThingDef>
    {
        ['B'] = new ThingDef { defName = "Blueprint_Wall" },
        ['F'] = new ThingDef { defName = "Frame_Wall" },
        ['I'] = new ThingDef { defName = "Steel" },
        ['W'] = new ThingDef { defName = "Wall" },
        ['C'] = new ThingDef { defName = "PowerConduit" },
        ['c'] = new ThingDef { defName = "PowerLine", building = new BuildingProperties { isPowerConduit = true } },
        ['T'] = new ThingDef { defName = "Tree", fillPercent = 0.25f },
        ['g'] = new ThingDef { defName = "Grass" },
    };

    public static void Start()
    {
        // Walks up from the output directory until a folder holds About/About.xml, and takes that
        // folder as the mod root whose Defs/ are loaded.
        string mod = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(mod, "About", "About.xml"))) mod = Path.GetDirectoryName(mod);
        // Loading the mod assembly puts it in the AppDomain, so GenTypes.AllTypes sees its def
        // classes, DefOfs and startup classes. The order matters: defs must be in DefDatabase
        // before RebindAllDefOfs looks them up, and DefOfs are bound before CallAll runs the
        // startup classes.
        Assembly.Load("DesignatorPlus");
        DirectXmlLoader.LoadDefs(Path.Combine(mod, "Defs"));
        foreach (ThingDef def in s_defs.Values) DefDatabase<ThingDef>.Add(def);
        DefOfHelper.RebindAllDefOfs();
        StaticConstructorOnStartupUtility.CallAll();
    }

    public static Map Load(string[] layout)
    {
        // Each line is row z, split on spaces into one token per cell. The map is as wide as the
        // longest row, and shorter rows leave their trailing cells empty; "B BI" gives a blueprint
        // at (0,0) and a blueprint plus steel stacked at (1,0).
        string[][] rows = layout.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        Map map = new Map(rows.Max(r => r.Length), rows.Length);
        foreach (IntVec3 c in map.AllCells.Where(c => c.x < rows[c.z].Length))
        {
            // Every character of a token is one thing on that cell. '.' adds nothing and '?' fogs
            // the cell.
            foreach (char ch in rows[c.z][c.x].Where(ch => ch != '.'))
            {
                if (ch == '?') { map.fogged.Add(c); continue; }
                // An unknown character folds to a key that is not in s_defs, so the indexer below
                // throws KeyNotFoundException.
                char key = s_defs.ContainsKey(ch) ? ch : char.ToUpper(ch);
                ThingWithComps t = key switch
                {
                    'B' => new Blueprint(), 'F' => new Frame(), 'I' => new ThingWithComps(),
                    'T' or 'g' => new Plant(), _ => new Building()
                };
                t.def = s_defs[key];
                t.Position = c;
                // Only blueprints, frames and steel get a forbiddable flag, and the case of the
                // character sets it: 'b' is a forbidden blueprint.
                if ("BFI".Contains(key)) t.comps.Add(new CompForbiddable { Forbidden = char.IsLower(ch) });
                c.GetThingList(map).Add(t);
            }
        }
        return map;
    }

    public static string Show(Map map)
    {
        return string.Join("\n", Enumerable.Range(0, map.sizeZ).Select(z => string.Join(" ",
            Enumerable.Range(0, map.sizeX).Select(x => new IntVec3(x, 0, z)).Select(c =>
                (map.fogged.Contains(c) ? "?" : "") + string.Concat(c.GetThingList(map).Select(t =>
                {
                    // Things that share a def show the same key.
                    char key = s_defs.First(p => p.Value == t.def).Key;
                    bool forbidden = t.TryGetComp<CompForbiddable>()?.Forbidden == true;
                    // A forbidden thing prints in lowercase and a designated one gets '*'. An
                    // empty cell prints '.', and a fogged cell is prefixed with '?'.
                    return (forbidden ? char.ToLower(key) : key) + (map.designated.Contains(t) ? "*" : "");
                })) is var s && s.Length > 0 ? s : "."))));
    }

    // Drags the tool over every cell of the current map, the modifier held or not, in a new frame.
    public static List<string> Drag(Designator tool, bool modifier)
    {
        // Advancing frameCount makes anything cached per frame read the held keys again.
        Input.held.Clear();
        if (modifier) Input.held.Add(DesignatorPlusDefOf.DesignatorPlus_Modifier.defaultKeyCodeA);
        Time.frameCount++;
        Graphics.drawn.Clear();
        List<IntVec3> cells = Find.CurrentMap.AllCells.ToList();
        // The highlight is rendered before DesignateMultiCell, so the markers show the map as it
        // was before the drag changed it.
        tool.RenderHighlight(cells);
        var lines = Graphics.drawn.Select(d => $"marker {d.mesh.name} {d.material.name} at {d.position}").ToList();
        lines.AddRange(tool.DesignateMultiCell(cells).Select(r => $"rejected {r.Key}: {r.Value.Reason}"));
        lines.Add(Show(Find.CurrentMap));
        return lines;
    }

    public static int Main(string[] args)
    {
        // When fewer than two arguments are given, ElementAtOrDefault yields null, and the check
        // below stops at tool == null before args[0] is read.
        Designator tool = args.ElementAtOrDefault(1) switch
        {
            "forbid" => new Designator_Forbid(), "unforbid" => new Designator_Unforbid(),
            "deconstruct" => new Designator_Deconstruct(), "cutplants" => new Designator_PlantsCut(), _ => null
        };
        // Every argument after the tool must be "--modifier", otherwise the usage text is printed
        // and the exit code is 2.
        if (tool == null || !File.Exists(args[0]) || args.Skip(2).Any(a => a != "--modifier"))
        {
            Console.Error.WriteLine("usage: LAYOUT_FILE forbid|unforbid|deconstruct|cutplants [--modifier]");
            return 2;
        }
        Start();
        Find.CurrentMap = Load(File.ReadAllLines(args[0]));
        Drag(tool, args.Contains("--modifier")).ForEach(Console.WriteLine);
        return 0;
    }
}
