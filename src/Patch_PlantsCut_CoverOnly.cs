/*
 * While the modifier is held, rejects plant-cut targets with a fillPercent of zero or less, so
 * only plants that give cover stay selectable. Targets the game already rejected are left as they
 * are.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [HarmonyPatch(typeof(Designator_PlantsCut), "CanDesignateThing")]
    public static class Patch_PlantsCut_CoverOnly
    {
        public static void Postfix(Thing t, ref AcceptanceReport __result)
        {
            if (!__result.Accepted) return;
            if (!DesignatorPlusUtil.ModeActive) return;

            if (t.def.fillPercent <= 0f)
                __result = false;
        }
    }
}
