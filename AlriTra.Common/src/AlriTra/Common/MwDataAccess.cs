using System;
using System.Collections.Generic;
using Common.FoamFile;

namespace AlriTra.Common
{
    /// <summary>
    /// Kinds of colour signature stored for a tool region: the empty pocket (Absent) and up to three
    /// views of the tool in its pocket (Present, PresentA, PresentW, PresentB).
    /// </summary>
    public enum SignatureType
    {
        Absent,
        Present,
        PresentA,
        PresentW,
        PresentB,
        sigTypeAbsent = Absent
    }

    /// <summary>
    /// The parts of a drawer's training the database records.
    /// </summary>
    public enum DrawerTrainedElement
    {
        HasDrawerRois,
        HasAbsentSigs,
        HasPresentSigs
    }

    /// <summary>
    /// What one camera reported for one trained region of a drawer: the camera, the region id
    /// (cameraID), whether the region was only partly in view, and the colours seen in it.
    /// </summary>
    public class CameraROIData
    {
        public int camera;
        public int cameraID;
        public bool partialROI;
        public Signature roiSignature = new Signature();
    }

    /// <summary>
    /// A trained region of a pocket as one camera sees it, with its stored signatures: the empty pocket
    /// (absentSig, null when none was stored) and up to three present signatures (null where missing).
    /// </summary>
    public class ToolRegion
    {
        public int cameraID;
        public int camera;
        public int pixelCount;
        public Signature absentSig;
        public Signature[] presentSigs = new Signature[3];
    }

    /// <summary>
    /// A trained pocket: its regions, its detection tolerance, and the pallet pocket holding it
    /// (parentID, null when none).
    /// </summary>
    public class ToolPocket
    {
        public int pocketId;
        public int drawer;
        public string name;
        public int? parentID;
        public int tolerance;
        public bool IsDefaultTolerance;
        public ToolRegion[] regions = new ToolRegion[0];

        public override string ToString()
        {
            return string.Format("{0} ({1}) drawer {2}", pocketId, name, drawer);
        }
    }

    /// <summary>
    /// The middleware's access to the box's tool, region and signature records. Drawers are numbered
    /// 1 to 14.
    /// </summary>
    public interface IATCDAL
    {
        bool OpenConnection();
        bool OpenConnection(string owner);

        /// <summary>
        /// The pockets of every drawer, indexed by drawer - 1 (null for a drawer with none).
        /// </summary>
        List<ToolPocket>[] GetToolsForBox();
        List<ToolPocket> GetToolsForDrawer(int drawer);
        int PocketCountForDrawer(int drawer);
        bool DoesToolIDExist(int toolId);
        void InsertTool(int toolId, string displayName, int drawer, string toolName);
        void InsertToolParent(int toolId, int parentId);
        bool RemoveAllToolsInDrawer(int drawer);
        List<PersistedToolData> GetPersistedToolData(int drawer);
        void RestorePersistedToolData(int drawer, PersistedToolData tool);

        void InsertToolRegion(int cameraId, int camera, int toolId);
        void DeleteToolRegion(int cameraId);
        bool RemoveAllToolRegionsInDrawer(int drawer);
        int CountToolRegionsForDrawer(int drawer);
        /// <summary>
        /// The region ids (camera ids) of a pocket.
        /// </summary>
        List<int> GetToolRegions(int pocketId);
        void InsertROICoordinates(int toolId, int x, int y, int width, int height);
        void UpdatePixelCount(int cameraId, int pixelCount);

        void InsertSignature(CameraROIData region, SignatureType type);
        void DeleteAbsentSignaturesForDrawer(int drawer);
        void DeletePresentSignaturesForDrawer(int drawer);
        void DeleteAbsentSignaturesForPockets(List<int> pocketIds);
        void DeletePresentSignaturesForPockets(List<int> pocketIds);

        /// <summary>
        /// Records whether a part of a drawer's training is done; toolCount -1 leaves the stored tool
        /// count as it is.
        /// </summary>
        void UpdateDrawerTrained(int drawer, DrawerTrainedElement element, bool trained, int toolCount);
        bool IsDrawerTrained(int drawer, DrawerTrainedElement element);
    }

    /// <summary>
    /// Hands out the middleware's data access. The program hosting the middleware (the kiosk, whose
    /// local database holds the records) sets up how instances are made before the mediator starts.
    /// </summary>
    public static class SimpleDALFactory
    {
        private static Func<IATCDAL> sCreate;

        public static void SetDataAdapterLibrary(Func<IATCDAL> create)
        {
            sCreate = create;
        }

        public static IATCDAL GetDataAdapterLibrary()
        {
            if (sCreate == null)
            {
                throw new InvalidOperationException("No data adapter library has been set up for the middleware.");
            }
            return sCreate();
        }
    }
}
