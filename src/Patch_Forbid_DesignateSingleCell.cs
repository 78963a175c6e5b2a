/*
 * While the modifier is held, forbids only the unforbidden blueprints and frames on the cell and
 * skips the game's action. Items and buildings on that cell keep their state. Without the key or a
 * map, the game's version runs.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_Forbid), "DesignateSingleCell")]
    public static class Patch_Forbid_DesignateSingleCell
    {
        public static bool Prefix(IntVec3 c)
        {
            if (!DesignatorPlusUtil.ModeActive) return true;

            Map map = Find.CurrentMap;
            if (map == null) return true;

            DesignatorPlusUtil.ApplyToCell(c, map, true);
            return false; // skip the original DesignateSingleCell
        }
    }
}
