/*
 * While the modifier is held, unforbids only the forbidden blueprints and frames on the cell and
 * returns false so the game's action does not run. Other things on the cell stay forbidden.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_Unforbid), "DesignateSingleCell")]
    public static class Patch_Unforbid_DesignateSingleCell
    {
        public static bool Prefix(IntVec3 c)
        {
            if (!DesignatorPlusUtil.ModeActive) return true;

            Map map = Find.CurrentMap;
            if (map == null) return true;

            DesignatorPlusUtil.ApplyToCell(c, map, false);
            return false;
        }
    }
}
