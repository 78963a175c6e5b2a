/*
 * Stand-in for the host game's RimWorld namespace, not the game: DefOf binding, the forbiddable
 * component, blueprints, frames and plants, and the four designators with plain game rules.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Verse;

namespace RimWorld
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefOfAttribute : Attribute
    {
    }

    public static class DefOfHelper
    {
        // The game warns when a DefOf class is read before defs load; the stand-in checks nothing.
        public static void EnsureInitializedInCtor(Type defOf)
        {
        }

        // Sets every static field of each [DefOf] class to the def of its type named like the field.
        public static void RebindAllDefOfs()
        {
            foreach (Type type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(DefOfAttribute), false)))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    field.SetValue(null, typeof(DefDatabase<>).MakeGenericType(field.FieldType)
                        .GetMethod("GetNamedSilentFail").Invoke(null, new object[] { field.Name }));
            }
        }
    }

    [DefOf]
    public static class ThingDefOf
    {
        public static ThingDef PowerConduit;
    }

    public class CompForbiddable : ThingComp
    {
        public bool Forbidden;
    }

    public class Blueprint : ThingWithComps
    {
    }

    public class Frame : Building
    {
    }

    public class Plant : ThingWithComps
    {
    }

    public static class DesignatorUtility
    {
        public static readonly Material DragHighlightThingMat = new Material("DragHighlightThingMat");
    }

    public class Designator_Forbid : Designator
    {
        public override AcceptanceReport CanDesignateCell(IntVec3 c) =>
            CanSetCell(Map, c, true, "MessageMustDesignateForbiddable");

        public override void DesignateSingleCell(IntVec3 c) => SetCell(Map, c, true);

        // The game's rule for both tools: any visible forbiddable thing on the cell whose flag differs.
        internal static AcceptanceReport CanSetCell(Map map, IntVec3 c, bool value, string reason)
        {
            if (!c.InBounds(map) || c.Fogged(map)) return false;
            return c.GetThingList(map).Any(t => t.TryGetComp<CompForbiddable>()?.Forbidden == !value)
                ? AcceptanceReport.WasAccepted
                : reason.Translate();
        }

        internal static void SetCell(Map map, IntVec3 c, bool value)
        {
            foreach (Thing t in c.GetThingList(map))
            {
                CompForbiddable comp = t.TryGetComp<CompForbiddable>();
                if (comp != null) comp.Forbidden = value;
            }
        }
    }

    public class Designator_Unforbid : Designator
    {
        public override AcceptanceReport CanDesignateCell(IntVec3 c) =>
            Designator_Forbid.CanSetCell(Map, c, false, "MessageMustDesignateUnforbiddable");

        public override void DesignateSingleCell(IntVec3 c) => Designator_Forbid.SetCell(Map, c, false);
    }

    public class Designator_Deconstruct : Designator
    {
        public override AcceptanceReport CanDesignateThing(Thing t) =>
            t is Building ? true : "MessageMustDesignateBuilding".Translate();
    }

    public class Designator_PlantsCut : Designator
    {
        public override AcceptanceReport CanDesignateThing(Thing t) =>
            t is Plant ? true : "MessageMustDesignatePlant".Translate();
    }
}
