/*
 * Binds the modifier key binding def to this field by name when defs load, so the patches can read
 * whether it is held.
 */
using RimWorld;
using Verse;

namespace DesignatorPlus
{
    [DefOf]
    public static class DesignatorPlusDefOf
    {
        public static KeyBindingDef DesignatorPlus_Modifier;

        static DesignatorPlusDefOf()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(DesignatorPlusDefOf));
        }
    }
}
