/*
 * While the modifier is held, rejects deconstruct targets that look like power conduits. Dragging
 * over an area then marks everything except the wiring. Targets the game already rejected pass
 * through unchanged.
 */
using RimWorld;
using HarmonyLib;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_Deconstruct), "CanDesignateThing")]
    public static class Patch_Deconstruct_SkipConduits
    {
        public static void Postfix(Thing t, ref AcceptanceReport __result)
        {
            if (!__result.Accepted) return;
            if (!DesignatorPlusUtil.ModeActive) return;

            if (IsConduit(t.def))
                __result = false;
        }

        private static bool IsConduit(ThingDef def)
        {
            if (def == null) return false;
            // Covers vanilla PowerConduit + modded variants with predictable defNames.
            if (def == ThingDefOf.PowerConduit) return true;
            // The name tests are case-sensitive substring checks. A defName with "conduit" in
            // lowercase matches only through the def reference or the isPowerConduit flag.
            if (def.defName.Contains("Conduit")) return true;
            if (def.defName.Contains("PowerWire")) return true;
            if (def.building != null && def.building.isPowerConduit) return true;
            return false;
        }
    }
}
