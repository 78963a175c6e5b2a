/*
 * Stand-in for the host game's Verse namespace, not the game: defs, their database and a loader
 * for a mod's Defs XML, startup classes, things, the map and its cells, and the Designator base,
 * whose default rule designates the things on a cell that CanDesignateThing accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
    }

    public class BuildingProperties
    {
        public bool isPowerConduit;
    }

    public class ThingDef : Def
    {
        public float fillPercent;
        public BuildingProperties building;
    }

    public class KeyBindingDef : Def
    {
        public string category;
        public KeyCode defaultKeyCodeA;

        public bool IsDown => Input.GetKey(defaultKeyCodeA);
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly Dictionary<string, T> s_defs = new Dictionary<string, T>();

        public static void Add(T def) => s_defs[def.defName] = def;

        public static T GetNamedSilentFail(string defName) => s_defs.GetValueOrDefault(defName);
    }

    public static class GenTypes
    {
        // The stand-in's types and those of every loaded assembly built against it (the mods).
        public static IEnumerable<Type> AllTypes => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a == typeof(Def).Assembly
                        || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Def).Assembly.GetName().Name))
            .SelectMany(a => a.GetTypes());
    }

    public static class DirectXmlLoader
    {
        /// <summary>
        /// Reads every XML file under defsDir: each element under the root is a def of the class
        /// that it names, and each of its child elements sets the public field of that name.
        /// </summary>
        public static void LoadDefs(string defsDir)
        {
            foreach (string file in Directory.GetFiles(defsDir, "*.xml", SearchOption.AllDirectories))
            {
                foreach (XElement node in XDocument.Load(file).Root.Elements())
                {
                    Type type = GenTypes.AllTypes.Single(t => t.Name == node.Name.LocalName && t.IsSubclassOf(typeof(Def)));
                    object def = Activator.CreateInstance(type);
                    foreach (XElement child in node.Elements())
                    {
                        var field = type.GetField(child.Name.LocalName)
                                    ?? throw new InvalidDataException(file + ": " + type.Name + " has no field " + child.Name);
                        field.SetValue(def, field.FieldType.IsEnum
                            ? Enum.Parse(field.FieldType, child.Value)
                            : Convert.ChangeType(child.Value, field.FieldType, CultureInfo.InvariantCulture));
                    }
                    typeof(DefDatabase<>).MakeGenericType(type).GetMethod("Add").Invoke(null, new[] { def });
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public static class StaticConstructorOnStartupUtility
    {
        public static void CallAll()
        {
            foreach (Type type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }
    }

    public record struct AcceptanceReport(bool Accepted, string Reason = null)
    {
        public static AcceptanceReport WasAccepted => new AcceptanceReport(true);

        public static implicit operator AcceptanceReport(bool accepted) => new AcceptanceReport(accepted);

        public static implicit operator AcceptanceReport(string reason) => new AcceptanceReport(false, reason);
    }

    public static class Translator
    {
        // The game's language data is not rebuilt: a key stands for its text.
        public static string Translate(this string key) => key;
    }

    public record struct IntVec3(int x, int y, int z)
    {
        public bool InBounds(Map map) => map != null && x >= 0 && z >= 0 && x < map.sizeX && z < map.sizeZ;

        public bool Fogged(Map map) => map.fogged.Contains(this);

        public List<Thing> GetThingList(Map map) => map.things[z * map.sizeX + x];

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Map
    {
        public readonly int sizeX, sizeZ;
        public readonly HashSet<IntVec3> fogged = new HashSet<IntVec3>();
        public readonly HashSet<Thing> designated = new HashSet<Thing>();
        internal readonly List<Thing>[] things;

        public Map(int sizeX, int sizeZ)
        {
            this.sizeX = sizeX;
            this.sizeZ = sizeZ;
            things = Enumerable.Range(0, sizeX * sizeZ).Select(_ => new List<Thing>()).ToArray();
        }

        public IEnumerable<IntVec3> AllCells =>
            Enumerable.Range(0, sizeX * sizeZ).Select(i => new IntVec3(i % sizeX, 0, i / sizeX));
    }

    /// <summary>
    /// In the game Find.CurrentMap is read-only; this stub makes it a field that hosts and tests
    /// assign.
    /// </summary>
    public static class Find
    {
        public static Map CurrentMap;
    }

    public class Thing
    {
        public ThingDef def;
        public IntVec3 Position;

        public Vector3 DrawPos => new Vector3(Position.x + 0.5f, 0f, Position.z + 0.5f);

        public T TryGetComp<T>() where T : ThingComp => (this as ThingWithComps)?.comps.OfType<T>().FirstOrDefault();
    }

    public class ThingComp
    {
    }

    public class ThingWithComps : Thing
    {
        public readonly List<ThingComp> comps = new List<ThingComp>();
    }

    public class Building : ThingWithComps
    {
    }

    public enum AltitudeLayer
    {
        Terrain,
        Floor,
        Building,
        Item,
        Pawn,
        MetaOverlays
    }

    public static class Altitudes
    {
        public static float AltitudeFor(this AltitudeLayer layer) => (int)layer * 0.5f;
    }

    public static class MeshPool
    {
        public static readonly Mesh plane10 = new Mesh("plane10");
    }

    public abstract class Designator
    {
        public Map Map => Find.CurrentMap;

        /// <summary>
        /// In the game this method is abstract; this stub gives it a default that accepts a cell
        /// when CanDesignateThing accepts any thing on it.
        /// </summary>
        public virtual AcceptanceReport CanDesignateCell(IntVec3 c)
        {
            if (!c.InBounds(Map) || c.Fogged(Map)) return false;
            AcceptanceReport report = false;
            foreach (Thing t in c.GetThingList(Map))
            {
                report = CanDesignateThing(t);
                if (report.Accepted) break;
            }
            return report;
        }

        public virtual void DesignateSingleCell(IntVec3 c)
        {
            foreach (Thing t in c.GetThingList(Map).Where(t => CanDesignateThing(t).Accepted).ToList())
                DesignateThing(t);
        }

        public virtual AcceptanceReport CanDesignateThing(Thing t) => false;

        public virtual void DesignateThing(Thing t) => Map.designated.Add(t);

        public virtual void RenderHighlight(List<IntVec3> dragCells)
        {
        }

        // Drives a drag: each cell is tested, then designated when accepted. Returns the rejected cells.
        public Dictionary<IntVec3, AcceptanceReport> DesignateMultiCell(IEnumerable<IntVec3> cells)
        {
            // The game's DesignateMultiCell returns nothing and shows its own messages; this stub
            // returns the rejected cells with their reports instead.
            var rejected = new Dictionary<IntVec3, AcceptanceReport>();
            foreach (IntVec3 c in cells)
            {
                AcceptanceReport report = CanDesignateCell(c);
                if (report.Accepted) DesignateSingleCell(c);
                else rejected[c] = report;
            }
            return rejected;
        }
    }
}
