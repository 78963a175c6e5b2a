/*
 * One test a job, through the mod as the start joins it (shipped Defs/, DefOfs bound, HarmonyInit
 * run at startup), then the rules the jobs rest on. All tests share static state (Harmony, the
 * key cache, the current map), so they sit in one class, which xunit runs in sequence.
 */
using System.Collections.Generic;
using System.Linq;
using DesignatorPlus;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

public class JobTests
{
    /// <summary>
    /// Runs Host.Start once for the whole class, so every test sees the loaded defs, the bound
    /// DefOfs and the applied patches.
    /// </summary>
    static JobTests() => Host.Start();

    private static Map Load(params string[] layout) => Find.CurrentMap = Host.Load(layout);

    private static string Drag(Designator tool, bool modifier, params string[] layout)
    {
        Load(layout);
        return Host.Drag(tool, modifier).Last();
    }

    /// <summary>
    /// Index 0 is the first thing listed on the cell.
    /// </summary>
    private static Thing ThingAt(int x, int z) => new IntVec3(x, 0, z).GetThingList(Find.CurrentMap)[0];

    [Fact]
    public void Startup_BindsTheShippedKeyAndAppliesEveryPatch()
    {
        Assert.Equal(KeyCode.LeftAlt, DesignatorPlusDefOf.DesignatorPlus_Modifier.defaultKeyCodeA);
        Assert.Equal("PowerConduit", ThingDefOf.PowerConduit.defName);
        var patched = Harmony.GetAllPatchedMethods().ToList();
        // Seven methods end up patched after startup.
        Assert.Equal(7, patched.Count);
        Assert.Single(Harmony.GetPatchInfo(typeof(Designator).GetMethod("RenderHighlight")).Postfixes);
    }

    [Fact]
    public void Forbid_WithModifier_ForbidsOnlyBlueprintsAndFrames()
    {
        // With the key held only blueprints and frames change: B becomes b, BI becomes bI with the
        // steel left alone, fb stays as it is and W has no flag. Cell 3 holds only the wall, so it
        // is rejected with the forbid reason.
        Assert.Equal("b bI fb W", Drag(new Designator_Forbid(), true, "B BI fb W"));
        Assert.Equal("MessageMustDesignateForbiddable", new Designator_Forbid().CanDesignateCell(new IntVec3(3, 0, 0)).Reason);
    }

    [Fact]
    public void Unforbid_WithModifier_UnforbidsOnlyBlueprintsAndFrames()
    {
        Assert.Equal("F Fi B W", Drag(new Designator_Unforbid(), true, "f fi B W"));
        Assert.Equal("MessageMustDesignateUnforbiddable", new Designator_Unforbid().CanDesignateCell(new IntVec3(2, 0, 0)).Reason);
    }

    [Fact]
    public void Highlight_MarksEachThingTheToolWouldChangeOnce()
    {
        Load("B ?B bI F");
        Thing frame = ThingAt(3, 0);
        // The frame at (3,0) is also listed on cell (0,0), so the same thing appears under two
        // cells of the drag.
        new IntVec3(0, 0, 0).GetThingList(Find.CurrentMap).Add(frame);
        var drawn = Host.Drag(new Designator_Forbid(), true).Where(l => l.StartsWith("marker")).ToList();
        // Markers appear for the blueprint at (0,0) and the frame, drawn once at its own DrawPos x
        // 3.5. The fogged blueprint and the already forbidden b get none. y 2.5 is MetaOverlays,
        // layer 5, times the stub's 0.5.
        Assert.Equal(new[] { "marker plane10 DragHighlightThingMat at Vector3 { x = 0.5, y = 2.5, z = 0.5 }",
                             "marker plane10 DragHighlightThingMat at Vector3 { x = 3.5, y = 2.5, z = 0.5 }" }, drawn);
    }

    [Fact]
    public void Highlight_NoMarkersForOtherToolsWithoutTheKeyOrOffTheMap()
    {
        Load("B f");
        Host.Drag(new Designator_Deconstruct(), true);
        // Host.Drag clears the draw log each time, so every Assert.Empty checks only the call just
        // before it.
        Assert.Empty(Graphics.drawn);
        Host.Drag(new Designator_Forbid(), false);
        Assert.Empty(Graphics.drawn);
        new Designator_Unforbid().RenderHighlight(new List<IntVec3> { new IntVec3(-1, 0, 0), new IntVec3(9, 0, 0) });
        Assert.Empty(Graphics.drawn);
    }

    [Fact]
    public void Deconstruct_WithModifier_SkipsConduits()
    {
        // With the key held the wall is designated, while the PowerConduit def (C) and the
        // isPowerConduit flag (c) are both skipped.
        Assert.Equal("W* C c", Drag(new Designator_Deconstruct(), true, "W C c"));
    }

    [Fact]
    public void CutPlants_WithModifier_KeepsOnlyCover()
    {
        // With the key held only the tree, fillPercent 0.25, is designated; the grass, fillPercent
        // 0, is not.
        Assert.Equal("T* g", Drag(new Designator_PlantsCut(), true, "T g"));
    }

    [Fact]
    public void WithoutTheKey_TheGameDecides()
    {
        Assert.Equal("b bi W", Drag(new Designator_Forbid(), false, "B BI W"));
        Assert.Equal("B BI W", Drag(new Designator_Unforbid(), false, "b bi W"));
        // Without the key the plain game rules apply: steel is forbidden and unforbidden too, and
        // conduits and grass are designated.
        Assert.Equal("W* C* c*", Drag(new Designator_Deconstruct(), false, "W C c"));
        Assert.Equal("T* g*", Drag(new Designator_PlantsCut(), false, "T g"));
    }

    [Fact]
    public void NoCurrentMap_LeavesTheGameResult()
    {
        // A drag with the key held runs the patched code first. With the map then set to null,
        // both tools give plain false with no reason, because InBounds fails on a null map.
        Host.Drag(new Designator_Forbid(), true);
        Find.CurrentMap = null;
        Assert.Equal(new AcceptanceReport(false), new Designator_Forbid().CanDesignateCell(new IntVec3(0, 0, 0)));
        Assert.Equal(new AcceptanceReport(false), new Designator_Unforbid().CanDesignateCell(new IntVec3(0, 0, 0)));
    }

    [Fact]
    public void FoggedAndOutOfBoundsCells_AreRejected()
    {
        Load("?B");
        Host.Drag(new Designator_Forbid(), true);
        Assert.False(new Designator_Forbid().CanDesignateCell(new IntVec3(0, 0, 0)).Accepted);
        Assert.False(new Designator_Forbid().CanDesignateCell(new IntVec3(1, 0, 0)).Accepted);
        // The map is one cell wide: (0,0) is fogged, (1,0) lies past its edge and z -1 lies below
        // it.
        Assert.False(new Designator_Unforbid().CanDesignateCell(new IntVec3(0, 0, -1)).Accepted);
    }

    [Fact]
    public void TargetsTheGameRejected_StayRejectedWithTheirReason()
    {
        Load("T W");
        Host.Drag(new Designator_Forbid(), true);
        Assert.Equal("MessageMustDesignateBuilding", new Designator_Deconstruct().CanDesignateThing(ThingAt(0, 0)).Reason);
        Assert.Equal("MessageMustDesignatePlant", new Designator_PlantsCut().CanDesignateThing(ThingAt(1, 0)).Reason);
    }

    [Fact]
    public void Conduits_AreKnownByDefNameOrFlag()
    {
        // Host.Drag leaves LeftAlt in Input.held, so the checks below run with the key down.
        Host.Drag(new Designator_Forbid(), true);
        bool Accepted(string defName, bool flag = false) => new Designator_Deconstruct().CanDesignateThing(new Building
        {
            def = new ThingDef { defName = defName, building = flag ? new BuildingProperties { isPowerConduit = true } : null }
        }).Accepted;
        Assert.False(Accepted("HiddenConduit"));
        Assert.False(Accepted("PowerWireBundle"));
        Assert.False(Accepted("PowerLine", true));
        Assert.True(Accepted("conduitLamp"));
        Assert.False(new Designator_Deconstruct().CanDesignateThing(new Building { def = ThingDefOf.PowerConduit }).Accepted);
    }

    [Fact]
    public void TheKey_IsReadOncePerFrame()
    {
        Load("W C");
        // This drag runs without the key and starts a new frame. The first check reads the key as
        // up; adding LeftAlt in the same frame changes nothing, and only after frameCount advances
        // is the conduit rejected.
        Host.Drag(new Designator_PlantsCut(), false);
        var conduit = ThingAt(1, 0);
        Assert.True(new Designator_Deconstruct().CanDesignateThing(conduit).Accepted);
        Input.held.Add(KeyCode.LeftAlt);
        Assert.True(new Designator_Deconstruct().CanDesignateThing(conduit).Accepted);
        Time.frameCount++;
        Assert.False(new Designator_Deconstruct().CanDesignateThing(conduit).Accepted);
    }
}
