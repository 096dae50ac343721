using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AlriTra.Common;
using Common.FoamFile;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// The middleware's access to the box's trained tool data (IATCDAL), kept in the kiosk's local
    /// database: a middleware "tool" is a foam pocket (Pockets, keyed by the foam tool id), its camera
    /// regions (ToolRegions, keyed by the camera id the trainer assigns), their colour signatures
    /// (Colors, one row per colour, Type = SignatureType) and the drawer training flags
    /// (DrawersTrained). The tool records (Tools) sit in the pockets through Tools.PocketId; pallets
    /// are the Pallets link between pockets. Each call works in its own context.
    /// </summary>
    public class BoxDal : IATCDAL
    {
        /// <summary>
        /// Pocket.Tolerance of a pocket that follows the box's default tolerance (as the tolerances
        /// window writes it).
        /// </summary>
        private const int DefaultTolerancePocketValue = 255;

        private readonly string mConnection;

        /// <param name="connection">Entity connection string of the local database (MediatorGUI.DbConnection).</param>
        public BoxDal(string connection)
        {
            mConnection = connection;
        }

        private AtcBoxEntities Open()
        {
            return new AtcBoxEntities(mConnection);
        }

        #region Connection

        public bool OpenConnection()
        {
            return OpenConnection(null);
        }

        public bool OpenConnection(string owner)
        {
            try
            {
                using (AtcBoxEntities db = Open())
                {
                    db.Connection.Open();
                }
                if (owner != null)
                {
                    Log.Write("{0} opened the box database.", owner);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "{0} could not open the box database: {1}", owner ?? "Middleware", e.Message);
                return false;
            }
        }

        #endregion

        #region Tools (pockets)

        public List<ToolPocket>[] GetToolsForBox()
        {
            var box = new List<ToolPocket>[MachineInfo.NUMBER_OF_DRAWERS];
            using (AtcBoxEntities db = Open())
            {
                int defaultTolerance = DefaultTolerance(db);
                foreach (var drawer in PocketsWithRegions(db).ToList().GroupBy(p => p.Drawer))
                {
                    if (drawer.Key >= 1 && drawer.Key <= box.Length)
                    {
                        box[drawer.Key - 1] = drawer.OrderBy(p => p.PocketId).Select(p => ToToolPocket(p, defaultTolerance)).ToList();
                    }
                }
            }
            return box;
        }

        public List<ToolPocket> GetToolsForDrawer(int drawer)
        {
            using (AtcBoxEntities db = Open())
            {
                int defaultTolerance = DefaultTolerance(db);
                return PocketsWithRegions(db).Where(p => p.Drawer == drawer).OrderBy(p => p.PocketId).ToList()
                                             .Select(p => ToToolPocket(p, defaultTolerance)).ToList();
            }
        }

        public int PocketCountForDrawer(int drawer)
        {
            using (AtcBoxEntities db = Open())
            {
                return db.Pockets.Count(p => p.Drawer == drawer);
            }
        }

        /// <summary>
        /// Whether the tool of this foam tool id already sits in a pocket.
        /// </summary>
        public bool DoesToolIDExist(int toolId)
        {
            using (AtcBoxEntities db = Open())
            {
                return db.Tools.Any(t => t.ToolID == toolId && t.PocketId != null);
            }
        }

        /// <summary>
        /// The pocket of a foam item and its tool: a tool record the box already has is put in the
        /// pocket, otherwise one is made with the foam's names.
        /// </summary>
        public void InsertTool(int toolId, string displayName, int drawer, string toolName)
        {
            using (AtcBoxEntities db = Open())
            {
                Pocket pocket = FindOrAddPocket(db, toolId, drawer);
                Tool tool = db.Tools.FirstOrDefault(t => t.ToolID == toolId);
                if (tool == null)
                {
                    tool = Tool.CreateTool(toolId, displayName, toolName, drawer, false);
                    db.Tools.AddObject(tool);
                }
                tool.Drawer = drawer;
                tool.DefaultToolName = displayName;
                tool.DefaultPartNumber = toolName;
                tool.Pocket = pocket;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Puts the pocket of toolId on the pallet pocket parentId.
        /// </summary>
        public void InsertToolParent(int toolId, int parentId)
        {
            using (AtcBoxEntities db = Open())
            {
                Pocket pocket = db.Pockets.First(p => p.PocketId == toolId);
                pocket.ParentPocket = db.Pockets.First(p => p.PocketId == parentId);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes the drawer's pockets with their regions, signatures and pallet links; the tools in
        /// them stay on record, out of any pocket, until the new foam puts them back.
        /// </summary>
        public bool RemoveAllToolsInDrawer(int drawer)
        {
            try
            {
                using (AtcBoxEntities db = Open())
                {
                    var pockets = db.Pockets.Include("ToolRegions.Colors").Include("Tools").Include("ChildPockets").Include("ParentPocket")
                                            .Where(p => p.Drawer == drawer).ToList();
                    foreach (Pocket pocket in pockets)
                    {
                        foreach (Tool tool in pocket.Tools.ToList())
                        {
                            tool.Pocket = null;
                        }
                        pocket.ChildPockets.Clear();
                        pocket.ParentPocket = null;
                        foreach (ToolRegion region in pocket.ToolRegions.ToList())
                        {
                            DeleteRegion(db, region);
                        }
                        db.Pockets.DeleteObject(pocket);
                    }
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Could not remove the tools of drawer {0}: {1}", drawer, e);
                return false;
            }
        }

        /// <summary>
        /// The drawer's tools and the pockets they sit in, kept before a new foam file replaces the
        /// pockets.
        /// </summary>
        public List<PersistedToolData> GetPersistedToolData(int drawer)
        {
            using (AtcBoxEntities db = Open())
            {
                return db.Tools.Where(t => t.Drawer == drawer && t.PocketId != null).ToList()
                               .Select(t => new PersistedToolData { ToolId = t.ToolID, PocketId = t.PocketId.Value, Name = t.ToolName, PartNumber = t.PartNumber })
                               .ToList();
            }
        }

        /// <summary>
        /// Makes the pocket of the tool's foam id again and puts the tool back in its pocket
        /// (tool.PocketId, made here if the foam has not reached it yet); a tool record that is gone
        /// is made again from the kept names.
        /// </summary>
        public void RestorePersistedToolData(int drawer, PersistedToolData tool)
        {
            using (AtcBoxEntities db = Open())
            {
                Pocket position = FindOrAddPocket(db, tool.ToolId, drawer);
                Pocket home = tool.PocketId == tool.ToolId ? position : FindOrAddPocket(db, tool.PocketId, drawer);
                Tool row = db.Tools.FirstOrDefault(t => t.ToolID == tool.ToolId);
                if (row == null)
                {
                    row = Tool.CreateTool(tool.ToolId, tool.Name, tool.PartNumber, drawer, false);
                    db.Tools.AddObject(row);
                }
                row.Drawer = drawer;
                row.Pocket = home;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// ROI coordinates are the pocket's rectangle.
        /// </summary>
        public void InsertROICoordinates(int toolId, int x, int y, int width, int height)
        {
            using (AtcBoxEntities db = Open())
            {
                Pocket pocket = db.Pockets.First(p => p.PocketId == toolId);
                pocket.X = x;
                pocket.Y = y;
                pocket.Width = width;
                pocket.Height = height;
                db.SaveChanges();
            }
        }

        private static Pocket FindOrAddPocket(AtcBoxEntities db, int pocketId, int drawer)
        {
            Pocket pocket = db.Pockets.FirstOrDefault(p => p.PocketId == pocketId);
            if (pocket == null)
            {
                pocket = Pocket.CreatePocket(pocketId, drawer, 0, 0, 0, 0);
                pocket.Tolerance = DefaultTolerancePocketValue;
                db.Pockets.AddObject(pocket);
            }
            return pocket;
        }

        #endregion

        #region Regions

        public void InsertToolRegion(int cameraId, int camera, int toolId)
        {
            using (AtcBoxEntities db = Open())
            {
                ToolRegion region = ToolRegion.CreateToolRegion(cameraId);
                region.camera = camera;
                region.Pocket = db.Pockets.First(p => p.PocketId == toolId);
                db.ToolRegions.AddObject(region);
                db.SaveChanges();
            }
        }

        public void DeleteToolRegion(int cameraId)
        {
            using (AtcBoxEntities db = Open())
            {
                ToolRegion region = db.ToolRegions.Include("Colors").FirstOrDefault(r => r.cameraID == cameraId);
                if (region != null)
                {
                    DeleteRegion(db, region);
                    db.SaveChanges();
                }
            }
        }

        public bool RemoveAllToolRegionsInDrawer(int drawer)
        {
            try
            {
                using (AtcBoxEntities db = Open())
                {
                    foreach (ToolRegion region in db.ToolRegions.Include("Colors").Where(r => r.Pocket.Drawer == drawer).ToList())
                    {
                        DeleteRegion(db, region);
                    }
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Could not remove the tool regions of drawer {0}: {1}", drawer, e);
                return false;
            }
        }

        public int CountToolRegionsForDrawer(int drawer)
        {
            using (AtcBoxEntities db = Open())
            {
                return db.ToolRegions.Count(r => r.Pocket.Drawer == drawer);
            }
        }

        public List<int> GetToolRegions(int pocketId)
        {
            using (AtcBoxEntities db = Open())
            {
                return db.ToolRegions.Where(r => r.PocketId == pocketId).OrderBy(r => r.cameraID).Select(r => r.cameraID).ToList();
            }
        }

        public void UpdatePixelCount(int cameraId, int pixelCount)
        {
            using (AtcBoxEntities db = Open())
            {
                db.ToolRegions.First(r => r.cameraID == cameraId).pixelCount = pixelCount;
                db.SaveChanges();
            }
        }

        private static void DeleteRegion(AtcBoxEntities db, ToolRegion region)
        {
            foreach (Color color in region.Colors.ToList())
            {
                db.Colors.DeleteObject(color);
            }
            db.ToolRegions.DeleteObject(region);
        }

        #endregion

        #region Signatures

        /// <summary>
        /// Stores the colours the camera saw in the region as its signature of this type, in place
        /// of the one stored before.
        /// </summary>
        public void InsertSignature(CameraROIData region, SignatureType type)
        {
            int typeValue = (int)type;
            using (AtcBoxEntities db = Open())
            {
                foreach (Color old in db.Colors.Where(c => c.ToolRegionId == region.cameraID && c.Type == typeValue).ToList())
                {
                    db.Colors.DeleteObject(old);
                }
                foreach (CameraColor seen in region.roiSignature.colors)
                {
                    Color color = new Color
                    {
                        hue = seen.hue,
                        saturation = seen.saturation,
                        intensity = seen.intensity,
                        amount = seen.percent,
                        Type = typeValue,
                        ToolRegionId = region.cameraID
                    };
                    db.Colors.AddObject(color);
                }
                db.SaveChanges();
            }
        }

        public void DeleteAbsentSignaturesForDrawer(int drawer)
        {
            const int absent = (int)SignatureType.Absent;
            DeleteColors(c => c.Type == absent && c.ToolRegion.Pocket.Drawer == drawer);
        }

        public void DeletePresentSignaturesForDrawer(int drawer)
        {
            const int absent = (int)SignatureType.Absent;
            DeleteColors(c => c.Type != absent && c.ToolRegion.Pocket.Drawer == drawer);
        }

        public void DeleteAbsentSignaturesForPockets(List<int> pocketIds)
        {
            const int absent = (int)SignatureType.Absent;
            DeleteColors(c => c.Type == absent && pocketIds.Contains(c.ToolRegion.PocketId.Value));
        }

        public void DeletePresentSignaturesForPockets(List<int> pocketIds)
        {
            const int absent = (int)SignatureType.Absent;
            DeleteColors(c => c.Type != absent && pocketIds.Contains(c.ToolRegion.PocketId.Value));
        }

        private void DeleteColors(Expression<Func<Color, bool>> which)
        {
            using (AtcBoxEntities db = Open())
            {
                foreach (Color color in db.Colors.Where(which).ToList())
                {
                    db.Colors.DeleteObject(color);
                }
                db.SaveChanges();
            }
        }

        #endregion

        #region Drawer training

        public void UpdateDrawerTrained(int drawer, DrawerTrainedElement element, bool trained, int toolCount)
        {
            using (AtcBoxEntities db = Open())
            {
                DrawersTrained row = db.DrawersTraineds.FirstOrDefault(d => d.DrawerID == drawer);
                if (row == null)
                {
                    row = DrawersTrained.CreateDrawersTrained(drawer, false, false, false);
                    db.DrawersTraineds.AddObject(row);
                }
                switch (element)
                {
                    case DrawerTrainedElement.HasDrawerRois: row.CamerasTrained = trained; break;
                    case DrawerTrainedElement.HasAbsentSigs: row.AbsentSigTrained = trained; break;
                    case DrawerTrainedElement.HasPresentSigs: row.PresentSigTrained = trained; break;
                }
                if (toolCount != -1)
                {
                    row.NumTools = toolCount;
                }
                db.SaveChanges();
            }
        }

        public bool IsDrawerTrained(int drawer, DrawerTrainedElement element)
        {
            using (AtcBoxEntities db = Open())
            {
                DrawersTrained row = db.DrawersTraineds.FirstOrDefault(d => d.DrawerID == drawer);
                if (row == null)
                {
                    return false;
                }
                switch (element)
                {
                    case DrawerTrainedElement.HasDrawerRois: return row.CamerasTrained;
                    case DrawerTrainedElement.HasAbsentSigs: return row.AbsentSigTrained;
                    default: return row.PresentSigTrained;
                }
            }
        }

        #endregion

        #region Records to middleware pockets

        private static IQueryable<Pocket> PocketsWithRegions(AtcBoxEntities db)
        {
            return db.Pockets.Include("ToolRegions.Colors").Include("Tools").Include("ParentPocket");
        }

        /// <summary>
        /// The box's default tolerance (the DefaultTolerance parameter, as the kiosk reads it).
        /// </summary>
        private static int DefaultTolerance(AtcBoxEntities db)
        {
            string key = BoxParameterNames.DefaultTolerance.ToString();
            Parameter p = db.Parameters.FirstOrDefault(x => x.Name == key);
            return (p == null || p.ValueLong == null) ? 0 : p.ValueLong.Value;
        }

        private static ToolPocket ToToolPocket(Pocket pocket, int defaultTolerance)
        {
            Tool tool = pocket.Tools.FirstOrDefault();
            var regions = pocket.ToolRegions.OrderBy(r => r.cameraID).Select(r => ToToolRegion(r, r.Colors)).ToArray();
            return ToToolPocket(pocket, tool == null ? null : tool.ToolName, pocket.ParentPocket == null ? (int?)null : pocket.ParentPocket.PocketId,
                                regions, defaultTolerance);
        }

        /// <summary>
        /// A pocket as the detector uses it; a pocket without its own tolerance (none, or 255) takes
        /// the box's default.
        /// </summary>
        public static ToolPocket ToToolPocket(Pocket pocket, string name, int? parentId, AlriTra.Common.ToolRegion[] regions, int defaultTolerance)
        {
            bool isDefault = pocket.Tolerance == null || pocket.Tolerance == DefaultTolerancePocketValue;
            return new ToolPocket
            {
                pocketId = pocket.PocketId,
                drawer = pocket.Drawer,
                name = name,
                parentID = parentId,
                tolerance = isDefault ? defaultTolerance : pocket.Tolerance.Value,
                IsDefaultTolerance = isDefault,
                regions = regions
            };
        }

        /// <summary>
        /// A region with its stored signatures: the colours of each type in the order stored; the
        /// three present views PresentA, PresentW and PresentB go to presentSigs 0, 1 and 2, and a
        /// plain Present signature to the first of them left empty.
        /// </summary>
        public static AlriTra.Common.ToolRegion ToToolRegion(ToolRegion region, IEnumerable<Color> colors)
        {
            var signatures = colors.OrderBy(c => c.colorID).GroupBy(c => (SignatureType)c.Type)
                                   .ToDictionary(g => g.Key, g => ToSignature(g));
            var result = new AlriTra.Common.ToolRegion
            {
                cameraID = region.cameraID,
                camera = region.camera ?? 0,
                pixelCount = region.pixelCount ?? 0
            };
            Signature sig;
            result.absentSig = signatures.TryGetValue(SignatureType.Absent, out sig) ? sig : null;
            SignatureType[] views = { SignatureType.PresentA, SignatureType.PresentW, SignatureType.PresentB };
            for (int i = 0; i < views.Length; i++)
            {
                result.presentSigs[i] = signatures.TryGetValue(views[i], out sig) ? sig : null;
            }
            if (signatures.TryGetValue(SignatureType.Present, out sig))
            {
                int free = Array.IndexOf(result.presentSigs, null);
                if (free >= 0)
                {
                    result.presentSigs[free] = sig;
                }
            }
            return result;
        }

        private static Signature ToSignature(IEnumerable<Color> colors)
        {
            var sig = new Signature();
            foreach (Color c in colors)
            {
                sig.colors.Add(new CameraColor
                {
                    hue = (byte)(c.hue ?? 0),
                    saturation = (byte)(c.saturation ?? 0),
                    intensity = (byte)(c.intensity ?? 0),
                    percent = (byte)(c.amount ?? 0)
                });
            }
            return sig;
        }

        #endregion
    }
}
