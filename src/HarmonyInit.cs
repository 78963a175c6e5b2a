/*
 * Registers the add-on's Harmony patches at game startup. PatchAll applies the classes marked with
 * HarmonyPatch attributes. The highlight postfix has no attribute, so it is attached here by hand
 * to the public instance RenderHighlight on the Designator base.
 */
using System.Reflection;
using HarmonyLib;
using Verse;

namespace DesignatorPlus
{
    [StaticConstructorOnStartup]
    public static class HarmonyInit
    {
        static HarmonyInit()
        {
            var harmony = new Harmony("com.East.DesignatorPlus");
            harmony.PatchAll();

            // Patch RenderHighlight on the Designator base manually.
            // Postfix (not Prefix+skip) because returning false would kill Forbid/Unforbid/Plants behavior.
            var method = typeof(Designator).GetMethod("RenderHighlight",
                                                      BindingFlags.Public | BindingFlags.Instance);

            harmony.Patch(
                method,
                postfix: new HarmonyMethod(typeof(Patch_Designator_RenderHighlight),
                                           nameof(Patch_Designator_RenderHighlight.Postfix))
            );
        }
    }
}
