/*
 * While the modifier is held, replaces the Forbid tool's cell test. A cell is accepted only if it
 * holds a visible, unforbidden blueprint or frame; otherwise the game's "must designate
 * forbiddable" message is returned. Without the key or a current map, the game's own result
 * stands.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_Forbid), "CanDesignateCell")]
    public static class Patch_Forbid_CanDesignateCell
    {
        public static void Postfix(IntVec3 c, ref AcceptanceReport __result)
        {
            if (!DesignatorPlusUtil.ModeActive) return;

            Map map = Find.CurrentMap;
            if (map == null) return;

            bool any = DesignatorPlusUtil.AnyInCell(c, map, true);

            __result = any ? AcceptanceReport.WasAccepted
                           : "MessageMustDesignateForbiddable".Translate();
        }
    }
}
