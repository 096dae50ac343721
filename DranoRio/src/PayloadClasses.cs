/*
 * Plain structs holding the fields for drawer training, selected-tool training and tolerance
 * updates. Assigning one copies its fields, but the lists in SelectedToolTrainingData are still
 * shared.
 */
using System.Collections.Generic;
using AlriTra.Common;

namespace DranoRio
{
    public struct TrainDrawerPayload
    {
        public string FoamFile;
        public int Drawer;
        public bool ForceAbsentSigs;
    }

    public struct SelectedToolTrainingData
    {
        public int Drawer;
        public List<int> SelectedTools;
        public List<string> SelectedPartNumbers;
    }

    public struct UpdateTolerancePayload
    {
        public int PocketId;
        public int Drawer;
        public int Tolerance;
        public bool IsDefault;
        public ToleranceType Type;
    }
}
