/*
 * Mirrors the Forbid cell test for Unforbid. With the modifier held, a cell is accepted only if it
 * holds a visible, forbidden blueprint or frame; otherwise the game's "must designate
 * unforbiddable" message is returned. Without the key or a current map, nothing changes.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_Unforbid), "CanDesignateCell")]
    public static class Patch_Unforbid_CanDesignateCell
    {
        public static void Postfix(IntVec3 c, ref AcceptanceReport __result)
        {
            if (!DesignatorPlusUtil.ModeActive) return;

            Map map = Find.CurrentMap;
            if (map == null) return;

            bool any = DesignatorPlusUtil.AnyInCell(c, map, false);

            __result = any ? AcceptanceReport.WasAccepted
                           : "MessageMustDesignateUnforbiddable".Translate();
        }
    }
}
