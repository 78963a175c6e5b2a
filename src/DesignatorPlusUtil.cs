/*
 * Holds the logic the patches share: whether the modifier key is held, which things on a cell the
 * Forbid and Unforbid tools may change, applying the flag, and drawing markers over the accepted
 * things. A thing qualifies only if it is a blueprint or frame with a forbiddable component.
 * Forbid mode takes unforbidden ones and unforbid mode takes forbidden ones, and the cell test,
 * the apply step and the highlight all use this same rule.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace DesignatorPlus
{
    internal static class DesignatorPlusUtil
    {
        // Re-evaluated only once per frame — keeps Patch_Deconstruct responsive while
        // avoiding repeated keybinding probing on every sustained CanDesignateThing call.
        private static bool s_modeActiveCache;
        /// <summary>
        /// Starts at -1, which never equals Time.frameCount, so the first read in any frame always
        /// probes the key.
        /// </summary>
        private static int s_modeActiveCacheFrame = -1;

        public static bool ModeActive
        {
            get
            {
                int frame = Time.frameCount;
                if (s_modeActiveCacheFrame != frame)
                {
                    s_modeActiveCacheFrame = frame;
                    // The null test keeps the getter from throwing if the key binding def did not
                    // bind; in that case the mode simply reads as off.
                    s_modeActiveCache = DesignatorPlusDefOf.DesignatorPlus_Modifier != null
                                        && DesignatorPlusDefOf.DesignatorPlus_Modifier.IsDown;
                }
                return s_modeActiveCache;
            }
        }

        public static bool IsBlueprintOrFrame(Thing t)
        {
            return t is Blueprint || t is Frame;
        }

        public static bool CanForbid(Thing t)
        {
            if (!IsBlueprintOrFrame(t)) return false;
            CompForbiddable comp = t.TryGetComp<CompForbiddable>();
            return comp != null && !comp.Forbidden;
        }

        public static bool CanUnforbid(Thing t)
        {
            if (!IsBlueprintOrFrame(t)) return false;
            CompForbiddable comp = t.TryGetComp<CompForbiddable>();
            return comp != null && comp.Forbidden;
        }

        public static void SetForbidden(Thing t, bool value)
        {
            CompForbiddable comp = t.TryGetComp<CompForbiddable>();
            // Things without a forbiddable component are left unchanged.
            if (comp != null) comp.Forbidden = value;
        }

        // Returns true if at least one forbiddable/unforbiddable blueprint/frame
        // is present in the cell, so the designator lights up under the cursor.
        public static bool AnyInCell(IntVec3 c, Map map, bool forbidMode)
        {
            // Out-of-bounds and fogged cells never accept, so constructions hidden under fog
            // cannot be targeted.
            if (!c.InBounds(map) || c.Fogged(map)) return false;
            List<Thing> things = c.GetThingList(map);
            for (int i = 0; i < things.Count; i++)
            {
                if (forbidMode ? CanForbid(things[i]) : CanUnforbid(things[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When value is true, only unforbidden blueprints and frames get forbidden; when false,
        /// only forbidden ones get unforbidden. Every other thing in the cell keeps its state.
        /// </summary>
        public static void ApplyToCell(IntVec3 c, Map map, bool value)
        {
            List<Thing> things = c.GetThingList(map);
            for (int i = 0; i < things.Count; i++)
            {
                if (value ? CanForbid(things[i]) : CanUnforbid(things[i]))
                    SetForbidden(things[i], value);
            }
        }

        private static readonly HashSet<Thing> s_seen = new HashSet<Thing>();

        /// <summary>
        /// Draws one marker per accepted thing, even when the same thing appears in the lists of
        /// several dragged cells; s_seen removes those duplicates. The plane10 mesh covers one cell
        /// and is centred on the thing's draw position.
        /// </summary>
        public static void DrawBlueprintHighlights(List<IntVec3> dragCells, Map map, bool forbidMode)
        {
            if (map == null || dragCells == null) return;

            // The set is cleared both before and after the loop, so no thing stays referenced
            // between frames.
            s_seen.Clear();

            for (int i = 0; i < dragCells.Count; i++)
            {
                IntVec3 c = dragCells[i];
                if (!c.InBounds(map) || c.Fogged(map)) continue;

                List<Thing> things = c.GetThingList(map);
                for (int j = 0; j < things.Count; j++)
                {
                    Thing t = things[j];
                    if (!IsBlueprintOrFrame(t)) continue;

                    bool accepted = forbidMode ? CanForbid(t) : CanUnforbid(t);
                    if (!accepted || !s_seen.Add(t)) continue; // Add returns false if already present

                    Vector3 pos = t.DrawPos;
                    // Only the height is replaced, which lifts the marker above the building while
                    // keeping its map position.
                    pos.y = AltitudeLayer.MetaOverlays.AltitudeFor();

                    Graphics.DrawMesh(
                        MeshPool.plane10,
                        pos,
                        Quaternion.identity,
                        DesignatorUtility.DragHighlightThingMat,
                        0
                    );
                }
            }

            s_seen.Clear();
        }
    }
}
