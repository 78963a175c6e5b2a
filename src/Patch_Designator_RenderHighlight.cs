/*
 * Runs after the base designator highlight. When the modifier is held and the tool is Forbid or
 * Unforbid, it adds markers over exactly the blueprints and frames that tool would change.
 */
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    public static class Patch_Designator_RenderHighlight
    {
        public static void Postfix(Designator __instance, List<IntVec3> dragCells)
        {
            if (!DesignatorPlusUtil.ModeActive) return;

            // Type tests with "is" also match subclasses of these designators.
            bool forbidMode = __instance is Designator_Forbid;
            bool unforbidMode = __instance is Designator_Unforbid;

            if (!forbidMode && !unforbidMode) return;

            DesignatorPlusUtil.DrawBlueprintHighlights(
                dragCells,
                Find.CurrentMap,
                forbidMode
            );
        }
    }
}
