/*
 * Classifies each tool pocket in a drawer as correct, missing, not installed or abnormal. It
 * compares the color signature each camera reports for the pocket's regions against the stored
 * absent signature and up to three present signatures. ProcessDrawer calls ProcessPocket for each
 * pocket. ProcessPocket merges tag candidates across regions, feeds each region's scores through
 * ProcessRegion into a PocketScoreData accumulator, and asks that accumulator for a state. Region
 * scores come from CalculateMatchScore, or from CalculateGenericAbsentScore when no absent
 * signature is stored. A missing verdict based on such a guessed absent score may store the
 * current region signatures as new absent signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlriTra.Common;

namespace AlriTra
{
    /// <summary>
    /// LogInfo and HadError describe only the latest ProcessDrawer call, because both are reset at
    /// its start.
    /// </summary>
    public class ToolSignatureAnalyzer
    {
        /// <summary>
        /// Hue values lie on a circle of 128 steps, so every hue distance below is folded to at
        /// most 64 steps.
        /// </summary>
        private const int NUM_HUES = 128;
        /// <summary>
        /// Intensities run from 0 to 255; the generic absent score divides by 255 to get a fraction
        /// of full brightness.
        /// </summary>
        private const int NUM_INTENSITIES = 256;
        private const int NUM_SATURATIONS = 32;
        /// <summary>
        /// The backing hue of a signature is the hue of its highest-percent color whose hue falls
        /// in this inclusive range, 12 to 30.
        /// </summary>
        private const int MIN_BACKING_HUE = 12;
        private const int MAX_BACKING_HUE = 30;
        /// <summary>
        /// Used as the backing hue when no absent signature is stored, or when the absent signature
        /// has no color in the backing range.
        /// </summary>
        private const int DEFAULT_BACKING_HUE = 20;
        /// <summary>
        /// Colors near this hue are discounted by the generic absent score.
        /// </summary>
        private const int DEFAULT_FOAM_HUE = 74;
        /// <summary>
        /// All match scores lie in 0..100, and tolerances are measured against this top value.
        /// </summary>
        private const int MAX_SCORE = 100;
        /// <summary>
        /// The margin by which one score must beat another before a verdict is given;
        /// absent-signature learning scales it up further.
        /// </summary>
        private const int MIN_SCORE_DIFFERENCE = 5;
        /// <summary>
        /// Created by ProcessDrawer and appended to by every step, so it is null until the first
        /// ProcessDrawer call.
        /// </summary>
        private StringBuilder mLogInfo;
        /// <summary>
        /// Used only to insert newly learned absent signatures.
        /// </summary>
        private IATCDAL mStockDal;

        /// <summary>
        /// Set when any pocket threw an exception during the latest ProcessDrawer call.
        /// </summary>
        public bool HadError { get; private set; }
        /// <summary>
        /// Readable only after ProcessDrawer has run, because the builder is first created there.
        /// </summary>
        public String LogInfo { get { return mLogInfo.ToString(); } }
        
        /// <summary>
        /// Creates tool signature analaysis for correctness or state of tool.
        /// </summary>
        /// <param name="dbAccess">Data access used to store new signatures.</param>
        public ToolSignatureAnalyzer(IATCDAL dbAccess)
        {
            mStockDal = dbAccess;
            HadError = false;
        }

        /// <summary>
        /// Process the drawer installed tools.
        /// </summary>
        /// <param name="toolPockets">List of tool pockets to be checked.</param>
        /// <param name="cameraRegionData">List with all reported region data.</param>
        /// <param name="cameraTagData">List with all reported tag identification data.</param>
        /// <param name="numCameras">Number of cameras being used.</param>
        /// <returns>Detection data keyed by pocket id.</returns>
        public Dictionary<int, PocketDetectionData> ProcessDrawer(List<ToolPocket> toolPockets, List<CameraROIData> cameraRegionData, List<CameraTagData> cameraTagData, int numCameras)
        {
            int numPockets = toolPockets.Count;
            this.HadError = false;
            // The capacity is only an initial allocation estimate. For example, 2 camera regions
            // and 3 pockets give 610*3 + 180*4 = 2550 characters.
            this.mLogInfo = new StringBuilder(610 * (cameraRegionData.Count() + 1) + 180 * (toolPockets.Count() + 1));

            var retVal = new Dictionary<int, PocketDetectionData>(numPockets);
            foreach (var pocket in toolPockets)
            {
                PocketDetectionData retPocketDetection;
                // An exception from one pocket is logged and marks only that pocket abnormal, so
                // the remaining pockets are still processed.
                try
                {
                    retPocketDetection = this.ProcessPocket(pocket, cameraRegionData, cameraTagData, numCameras);
                }
                catch (Exception exc)
                {
                    this.AppendLogInfo(string.Format("Exception for tool {0}: {1}", pocket.pocketId, exc));
                    retPocketDetection = new PocketDetectionData {PocketId = pocket.pocketId, State = DetectedState.StateAbnormal, ColorTag = null};
                    this.HadError = true;
                }
                // This call sits outside the try, so a duplicate pocketId makes Dictionary.Add
                // throw out of ProcessDrawer.
                retVal.Add(pocket.pocketId, retPocketDetection);
            }

            return retVal;
        }

        /// <summary>
        /// Processes data for a single tool.
        /// </summary>
        /// <param name="pocket">Information for a single tool pocket.</param>
        /// <param name="cameraRegionData">All camera region data to be processed.</param>
        /// <param name="cameraTagData">Tag identification data.</param>
        /// <param name="numCameras">Number of cameras being used.</param>
        /// <returns>Detection data for the pocket.</returns>
        private PocketDetectionData ProcessPocket(ToolPocket pocket, List<CameraROIData> cameraRegionData, List<CameraTagData> cameraTagData, int numCameras)
        {
            // Not installed is the default; it is overwritten by the computed state before
            // returning.
            var retVal = new PocketDetectionData
                                {PocketId = pocket.pocketId, ColorTag = null, State = DetectedState.StateNotInstalled};
            // Collects tag candidates from all cameras, merging them by code so that counts add up
            // across regions.
            var reportedTagCandidates = new List<TagCandidate>();

            // Accumulates pixel-weighted and minimum scores over all regions of this pocket.
            var pocketScore = new PocketScoreData(pocket, numCameras);

            AppendLogInfo(string.Format("\nPocket: {0}", pocket));
            AppendLogInfo(string.Format("\nTolerance: {0}", pocketScore.Tolerance));
            foreach (var region in pocket.regions)
            {
                var targetRegion = region;
                AppendLogInfo(string.Format("Region {0}; nPixels = {1}", targetRegion.cameraID, targetRegion.pixelCount));
                // Matched by cameraID. A null result is handled by ProcessRegion, which treats the
                // region as not seen.
                var cameraRegion = cameraRegionData.FirstOrDefault(r => r.cameraID == targetRegion.cameraID);
                if (cameraTagData != null)
                {
                    var cameraTag =
                        cameraTagData.Where(d => d.CameraId == targetRegion.cameraID).FirstOrDefault();
                    if (cameraTag != null)
                    {
                        var tagInfo = cameraTag.LogInfoHex();
                        if (!String.IsNullOrEmpty(tagInfo))
                        {
                            AppendLogInfo(String.Format("Tags {0}", tagInfo));
                        }

                        // Candidates with a zero count are ignored and cannot create an entry.
                        foreach (var tagData in cameraTag.TagCandidates.Where(tagData => tagData.Count > 0))
                        {
                            var reportedTag = tagData;
                            var matchingCandidate = reportedTagCandidates.FirstOrDefault(tc => tc.Code == reportedTag.Code);
                            if (matchingCandidate != null)
                            {
                                matchingCandidate.Count += reportedTag.Count;
                            }
                            else
                            {
                                reportedTagCandidates.Add(reportedTag);
                            }
                        }
                    }
                }

                // A failing region sets FatalError, which forces an abnormal verdict. The loop
                // still continues so that later regions are logged and their tags merged.
                try
                {
                    ProcessRegion(pocketScore, targetRegion, cameraRegion);

                }
                catch (Exception exc)
                {
                    pocketScore.FatalError = true;
                    AppendLogInfo(string.Format("ERROR processing region, continuing {0}", exc));
                }
            }

            // A tag is accepted only if its merged count exceeds 50 and is more than twice the
            // runner-up's count. For example, 121 against 60 is accepted, but 120 against 60 is
            // not.
            if (reportedTagCandidates.Count > 0)
            {
                var sortedTags = reportedTagCandidates.OrderByDescending(tc => tc.Count).ToList();
                if (sortedTags[0].Count > 50)
                {
                    // The single-candidate test comes first, so index 1 is read only when it
                    // exists.
                    if (sortedTags.Count == 1 || sortedTags[0].Count > sortedTags[1].Count * 2)
                    {
                        retVal.ColorTag = sortedTags[0].Code;
                    }
                }
            }

            var score = PocketScoreToDetectedState(pocketScore);
            // An abnormal verdict becomes not installed when no camera fully viewed more than one
            // region, yet some camera index has more than one region defined in the pocket. Fatal
            // errors keep their abnormal verdict.
            if (score == DetectedState.StateAbnormal && !pocketScore.FatalError)
            {
                var enoughViewed = true;
                if (!pocketScore.ViewedRegions.Any(r => r > 1))
                {
                    for (int i = 0; i < pocketScore.ViewedRegions.Count(); i++)
                    {
                        // Compares each camera index i with the region's camera field, counting
                        // the regions the pocket defines for that camera.
                        if (pocket.regions.Count(r => r.camera == i) > 1)
                        {
                            enoughViewed = false;
                        }
                    }
                }
                if (!enoughViewed)
                {
                    this.AppendLogInfo("Not enough seen to call it wrong");
                    score = DetectedState.StateNotInstalled;
                }
            }
            // Learning a new absent signature requires three conditions: the absent score was a
            // generic guess, every region had full reported data, and the verdict is missing.
            if (pocketScore.AbsentSignatureGuess && pocketScore.ToolCompletelySeen && score == DetectedState.StateMissing)
            {
                this.CheckForValidAbsentSignature(pocket, pocketScore.AbsentScore, pocketScore.PresentScore, pocketScore.BestPresentScoreIndex,
                    pocketScore.TotalDetectedPixels, cameraRegionData);
            }

            retVal.State = score;
            AppendLogInfo(retVal.LogInfo());
            return retVal;
        }

        /// <summary>
        /// Skipped regions add no pixels. If every region of a pocket is skipped, the pixel total
        /// stays zero and the pocket is reported not installed.
        /// </summary>
        private void ProcessRegion(PocketScoreData pocketData, ToolRegion targetRegion, CameraROIData reportedRegionData)
        {
            if (reportedRegionData == null)
            {
                AppendLogInfo("No data");
                pocketData.ToolCompletelySeen = false;
                return;
            }
            if (reportedRegionData.partialROI)
            {
                AppendLogInfo("Partial ROI");
                pocketData.ToolCompletelySeen = false;
                return;
            }

            // The reported camera number indexes an array sized by numCameras. An out-of-range
            // value throws, and ProcessPocket records that as a region error.
            pocketData.ViewedRegions[reportedRegionData.camera]++;

            var scores = this.CalculateToolRegionScore(targetRegion, reportedRegionData);

            // A single region without a stored absent signature marks the whole pocket's absent
            // score as a guess.
            pocketData.AbsentSignatureGuess |= scores.absentGuess;
            // Only regions larger than a quarter of the average region size update the minimum
            // scores, so a small region cannot disqualify a score. For example, regions of 400 and
            // 1200 pixels give a threshold of 200.
            if (targetRegion.pixelCount > pocketData.MinDisqualifyingRegionPixelCount)
            {
                pocketData.MinAbsentScore = Math.Min(pocketData.MinAbsentScore, scores.absent);
                for (int i = 0; i < 3; i++)
                {
                    pocketData.MinPresentScores[i] = Math.Min(pocketData.MinPresentScores[i], scores.present[i]);
                }
            }

            // The sums are weighted by pixel count and later divided by TotalDetectedPixels,
            // giving pixel-weighted averages.
            pocketData.TotalDetectedPixels += targetRegion.pixelCount;
            pocketData.WeightedAbsentScore += scores.absent * targetRegion.pixelCount;
            for (int i = 0; i < 3; i++)
            {
                pocketData.WeightedPresentScores[i] += scores.present[i] * targetRegion.pixelCount;
            }

        }

        private DetectedState PocketScoreToDetectedState(PocketScoreData pocketScore)
        {
            // This call also fills AbsentScore, PresentScore and the disqualification flags that
            // are logged below.
            var retState = pocketScore.CalculateScoresAndDetectedState();
            if (pocketScore.TotalDetectedPixels != 0)
            {
                this.AppendLogInfo(string.Format("Detected pixels = {0}", pocketScore.TotalDetectedPixels));
                for (int i = 0; i < pocketScore.DisqualifiedPresentScores.Length; i++)
                {
                    if (pocketScore.DisqualifiedPresentScores[i])
                        AppendLogInfo(string.Format("Present {0} disqualified", i));
                }
                this.AppendLogInfo(string.Format("Absent {0} Max present/index = {1}/{2}", pocketScore.AbsentScore,
                            pocketScore.PresentScore, pocketScore.BestPresentScoreIndex));
            }
            else
            {
                this.AppendLogInfo("No detected pixels");
            }
            return retState;
        }

        /// <summary>
        /// Stores the current region signatures as new absent signatures when the observed absent
        /// score clearly beats every present-signature comparison.
        /// </summary>
        private void CheckForValidAbsentSignature(ToolPocket tool, int absentScore, int maxPresentScore, int maxPresentScoreIndex, int totalDetectedPixels, List<CameraROIData> cameraRegionData)
        {
            this.AppendLogInfo("Guessing on a Complete Tool");
            // The weight falls linearly from 1 at 700 detected pixels to 0 at 5700 pixels or more.
            // The margin used below, 5*(4*weight+2), is therefore 30 at 700 pixels, 20 at 3200
            // pixels and 10 from 5700 pixels on.
            double weight = Math.Max(0, Math.Min(1, (5000 - (totalDetectedPixels - 700)) / (double)5000));

            // Measures how absent-like the best present signature itself looks under the generic
            // score, as a pixel-weighted average over the regions.
            int weightedGeneric = 0;
            foreach (var targetRegion in tool.regions)
            {
                if (targetRegion.presentSigs[maxPresentScoreIndex] == null)
                    continue;
                int score = ToolSignatureAnalyzer.CalculateGenericAbsentScore(
                    targetRegion.presentSigs[maxPresentScoreIndex], DEFAULT_BACKING_HUE, DEFAULT_FOAM_HUE);
                weightedGeneric += score * targetRegion.pixelCount;
            }
            // The division has a nonzero divisor, because a missing verdict is only reached with a
            // nonzero pixel total.
            int genericScore = (int)Math.Round((double)weightedGeneric / (double)totalDetectedPixels);

            // The absent score must exceed the best present score by the weighted margin, and must
            // also exceed the generic score of that present signature.
            if (absentScore >= maxPresentScore + (int)(MIN_SCORE_DIFFERENCE * (4 * weight + 2)) && absentScore > genericScore)
            {
                this.AppendLogInfo("Absent has enough distance from other scores");
                // Tracks the highest match between any stored present signature and the current
                // camera signatures.
                int maxCrossScore = 0;
                foreach (var region in tool.regions)
                {
                    var targetRegion = region;
                    var cameraRegion = cameraRegionData.FirstOrDefault(r => r.cameraID == targetRegion.cameraID);

                    // Gather hue of backing foam
                    int backingHue = 0;
                    // cameraRegion is non-null here, because ToolCompletelySeen is cleared
                    // whenever a region has no reported data.
                    var backings = cameraRegion.roiSignature.colors.Where(c => c.hue >= MIN_BACKING_HUE && c.hue <= MAX_BACKING_HUE);
                    if (backings.Count() > 0)
                        backingHue = backings.OrderByDescending(c => c.percent).First().hue;

                    for (int i = 0; i < targetRegion.presentSigs.Count(); i++)
                    {
                        if (targetRegion.presentSigs[i] != null)
                        {
                            maxCrossScore = Math.Max(maxCrossScore,
                                ToolSignatureAnalyzer.CalculateMatchScore(targetRegion.presentSigs[i],
                                                                     cameraRegion.roiSignature, backingHue));
                        }
                    }
                }
                // The absent score must also beat the best cross match by the same weighted margin
                // before anything is stored.
                if (absentScore > maxCrossScore + (int) (MIN_SCORE_DIFFERENCE*(4*weight + 2)))
                {
                    this.AppendLogInfo(string.Format("Inserting new absent signature to database; rawAbsent = {0}; genericScore = {1}", absentScore, genericScore));
                    // Each region is inserted on its own, so one failed insert is logged and the
                    // other regions are still attempted.
                    for (int i = 0; i < tool.regions.Length; i++)
                    {
                        var cameraRegion = cameraRegionData.FirstOrDefault(r => r.cameraID == tool.regions[i].cameraID);
                        try
                        {
                            this.mStockDal.InsertSignature(cameraRegion, SignatureType.sigTypeAbsent);
                            // The in-memory absent signature is replaced only after its insert
                            // succeeds, so later scoring of the same pocket object uses it.
                            tool.regions[i].absentSig = cameraRegion.roiSignature;
                        }
                        catch (Exception exc)
                        {
                            this.AppendLogInfo(string.Format("Tool Detector failed to insert new absent signature for camera ID {0} of tool {1}; {2}", tool.regions[i].cameraID, tool, exc));
                        }
                    }
                }
            }
        }

        private void AppendLogInfo(string text)
        {
            this.mLogInfo.AppendLine(text);
        }

        /// <summary>
        /// Compares one region's current signature with its absent and present signatures. The
        /// backing hue for both comes from the stored absent signature.
        /// </summary>
        private DetectionScores CalculateToolRegionScore(ToolRegion region, CameraROIData cameraRegion)
        {
            var retScores = new DetectionScores();
            // A signature whose color percents are all zero returns the scores as constructed,
            // without any matching.
            if (!cameraRegion.roiSignature.colors.Any(c => c.percent != 0))
            {
                this.AppendLogInfo("No region data");
                return retScores;
            }
            try
            {
                // Gather hue of backing foam
                int backingHue = ToolSignatureAnalyzer.DEFAULT_BACKING_HUE;
                // For example, if the absent signature holds hue 14 at 30 percent and hue 25 at 40
                // percent, the backing hue is 25.
                if (region.absentSig != null)
                {
                    var backings = region.absentSig.colors.Where(c => c.hue >= MIN_BACKING_HUE && c.hue <= MAX_BACKING_HUE);
                    if (backings.Count() > 0)
                        backingHue = backings.OrderByDescending(c => c.percent).First().hue;
                    retScores.absent = ToolSignatureAnalyzer.CalculateMatchScore(cameraRegion.roiSignature,
                                                                                 region.absentSig, backingHue);
                }
                else
                {
                    this.AppendLogInfo("No absent signature");
                    // Without a stored absent signature, the score is estimated from the current
                    // signature alone and flagged as a guess.
                    retScores.absent = ToolSignatureAnalyzer.CalculateGenericAbsentScore(cameraRegion.roiSignature, DEFAULT_BACKING_HUE, DEFAULT_FOAM_HUE);
                    retScores.absentGuess = true;
                }
                for (int i = 0; i < region.presentSigs.Count(); i++)
                {
                    // A missing present signature leaves that score unchanged and is only logged.
                    if (region.presentSigs[i] != null)
                        retScores.present[i] =
                            ToolSignatureAnalyzer.CalculateMatchScore(cameraRegion.roiSignature,
                                                                      region.presentSigs[i], backingHue);
                    else
                    {
                        this.AppendLogInfo(string.Format("No present {0} signature", i));
                    }
                }
                AppendLogInfo(DumpSignatures(cameraRegion.roiSignature, region.absentSig, region.presentSigs, retScores));
            }
            catch (Exception)
            {
                AppendLogInfo(string.Format("ERROR: Score calculation fail cameraId {0} camera {1}",
                                             region.cameraID, region.camera));
                // The exception is rethrown after logging, so ProcessPocket marks the pocket's
                // region processing as failed.
                throw;
            }
            return retScores;
        }

        /// <summary>
        /// Reads the first ten colors of each signature and three present entries, so the
        /// signatures must hold at least that many.
        /// </summary>
        private static String DumpSignatures(Signature current, Signature absent, Signature[] present, DetectionScores scores)
        {
            var sb = new StringBuilder();
            sb.Append("Cur sig(P,H,S,I):");
            for (int i = 0; i < 10; i++)
            {
                sb.Append(string.Format(" {0},{1},{2},{3};",
                    current.colors[i].percent,
                    current.colors[i].hue,
                    current.colors[i].saturation,
                    current.colors[i].intensity));
            }
            sb.Append(string.Format("\nAbsent = {0}; Sig:", scores.absent));
            if (absent != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    sb.Append(string.Format(" {0},{1},{2},{3};",
                        absent.colors[i].percent,
                        absent.colors[i].hue,
                        absent.colors[i].saturation,
                        absent.colors[i].intensity));
                }
            }
            for (int j = 0; j < 3; j++)
            {
                if (present[j] != null)
                {
                    sb.Append(string.Format("\nPresent = {0}; Sig: ", scores.present[j]));
                    for (int i = 0; i < 10; i++)
                    {
                        sb.Append(string.Format(" {0},{1},{2},{3};",
                            present[j].colors[i].percent,
                            present[j].colors[i].hue,
                            present[j].colors[i].saturation,
                            present[j].colors[i].intensity));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Scores how much of a signature looks like empty backing foam, relative to the part of it
        /// that gives evidence either way.
        /// </summary>
        private static int CalculateGenericAbsentScore(Signature sigCurrent, int backingHue, int foamHue)
        {
            double maxScore = 0;
            double sigMatch = 0;
            for (int i = 0; i < 10; i++)
            {
                var current = sigCurrent.colors[i];

                // The hue distance is taken as a fraction of the hue circle and folded to at most
                // 0.5. For example, hue 120 against 20 gives 100/128 = 0.78, which folds to 0.22.
                double dHue = Math.Abs((double)current.hue - backingHue) / NUM_HUES;
                if (dHue > 0.5)
                    dHue = 1 - dHue;
                // The factor is 1 at the backing hue and falls to 0 at about 40 hue steps away,
                // where the squared fraction reaches 0.1.
                double dHueFactor = Math.Max(0, 1 - Math.Pow(dHue, 2) * 10);
                double foamdHue = Math.Abs((double)current.hue - foamHue) / NUM_HUES;
                if (foamdHue > 0.5)
                    foamdHue = 1 - foamdHue;
                // The reverse shape: 0 at the foam hue, rising to 1 at about 40 steps away.
                double foamdHueFactor = Math.Min(1, Math.Pow(foamdHue, 2) * 10);

                // lowColorFactor is 1 for black and 0 from intensity 51 upward. highColorFactor is
                // 1 up to intensity 204 and falls to 0 at 255.
                double lowColorFactor = Math.Max(0, 1 - current.intensity / (double)(NUM_INTENSITIES - 1) * 5);
                double highColorFactor = Math.Min(1, (1 - current.intensity / (double)(NUM_INTENSITIES - 1)) * 5);

                // A color counts toward the maximum when it is far from the foam hue, very bright
                // or dark.
                double val = current.percent * Math.Max(Math.Max(foamdHueFactor, 1 - highColorFactor), lowColorFactor);

                maxScore += val;

                // A color counts toward the match when it is near the backing hue or dark, not
                // very bright and not foam-colored, capped at its counted weight. For example, hue
                // 20, intensity 100 and percent 50 gives 50 of 50.
                sigMatch += Math.Min(current.percent * Math.Max(dHueFactor, lowColorFactor) * highColorFactor * foamdHueFactor, val);
            }
            return (int)Math.Round(MAX_SCORE * sigMatch / maxScore);
        }

        /// <summary>
        /// Greedily pairs similar colors of the two signatures, removes the matched shares, and
        /// scores 100 minus the larger unmatched share. Unmatched colors near the backing hue count
        /// up to double.
        /// </summary>
        private static int CalculateMatchScore(Signature sigA, Signature sigB, int backingHue)
        {
            // First remove zero percents
            var wA = sigA.colors.Where(c => c.percent > 0).ToList();
            // Colors with zero percent are dropped before normalizing, so indexes into wA and wB
            // line up with percWA and percWB.
            var wB = sigB.colors.Where(c => c.percent > 0).ToList();
            int sumA = wA.Sum(c => c.percent);
            int sumB = wB.Sum(c => c.percent);

            // Then normalize
            var percWA = sumA > 0
                         ? wA.Select(c => (double)c.percent / sumA).ToList()
                         : wA.Select(c => (double)0).ToList();
            // A sum is zero only when no positive color remains, and then the list is empty.
            var percWB = sumB > 0
                         ? wB.Select(c => (double)c.percent / sumB).ToList()
                         : wB.Select(c => (double)0).ToList();

            // Generate matches
            var matches = new List<ColorMatches>();
            for (int i = 0; i < wA.Count(); i++)
            {
                var colorA = wA[i];
                for (int j = 0; j < wB.Count(); j++)
                {
                    var colorB = wB[j];
                    int dh = Math.Abs(colorA.hue - colorB.hue);
                    if (dh > NUM_HUES / 2) { dh = NUM_HUES - dh; }
                    // dhFactor reaches 1 at a hue distance of 18, since 18*18*0.003125 = 1.01.
                    double dhFactor = dh * dh * 0.003125;
                    // ds is the larger of the two colors' values of min(saturation*8,
                    // 256-intensity), so it is low only when both colors are greyish or bright.
                    int ds = Math.Max(
                        Math.Min(colorA.saturation * 8, NUM_INTENSITIES - colorA.intensity),
                        Math.Min(colorB.saturation * 8, NUM_INTENSITIES - colorB.intensity));
                    // dsFactor reaches 1 at ds 72, since 72*72*0.0001953125 = 1.01.
                    double dsFactor = ds * ds * 0.0001953125;
                    // A pair matches if either its hue or its ds is close enough. For example, a
                    // hue distance of 10 and ds 80 give min(0.3125, 1.25), so the match factor is
                    // 0.6875.
                    double dsFullFactor = Math.Min(dhFactor, dsFactor);
                    if (dsFullFactor < 1)
                    {
                        matches.Add(new ColorMatches() { indexA = i, indexB = j, maxMatchFactor = 1 - dsFullFactor });
                    }
                }
            }

            // In order of decreasing match factor remove the matched portions
            for (int order = 0; order < matches.Count(); order++)
            {
                // Each pass moves the remaining pair with the highest factor into position order,
                // breaking ties by the larger remaining overlap. Earlier matches shrink the shares
                // left for later ones.
                double maxMatchFactor = 0;
                double bestMatchValue = 0;
                int nextIndex = order;
                for (int i = order; i < matches.Count(); i++)
                {
                    if ((matches[i].maxMatchFactor > maxMatchFactor)
                        || ((matches[i].maxMatchFactor == maxMatchFactor)
                            && (Math.Min(percWA[matches[i].indexA], percWB[matches[i].indexB]) > bestMatchValue)))
                    {
                        maxMatchFactor = matches[i].maxMatchFactor;
                        bestMatchValue = Math.Min(percWA[matches[i].indexA], percWB[matches[i].indexB]);
                        nextIndex = i;
                    }
                }
                var temp = matches[order];
                matches[order] = matches[nextIndex];
                matches[nextIndex] = temp;
                // For example, remaining shares of 0.6 and 0.4 with factor 0.5 remove 0.2 from
                // each, leaving 0.4 and 0.2.
                double matchValue = Math.Min(percWA[matches[order].indexA], percWB[matches[order].indexB])
                                    * matches[order].maxMatchFactor;
                percWA[matches[order].indexA] -= matchValue;
                percWB[matches[order].indexB] -= matchValue;
            }

            // Weight remaining colors close to the backing hue more heavily
            for (int i = 0; i < wA.Count(); i++)
            {
                int dhA = Math.Abs(wA[i].hue - backingHue);
                if (dhA > NUM_HUES / 2)
                {
                    dhA = NUM_HUES - dhA;
                }
                // The boost factor is 1 at the backing hue and 0 from 9 hue steps away, since
                // 9*9*0.0125 = 1.01.
                double backingA = Math.Max(0, 1 - dhA * dhA * 0.0125);
                percWA[i] += backingA*percWA[i];
            }
            for (int j = 0; j < wB.Count(); j++)
            {
                int dhB = Math.Abs(wB[j].hue - backingHue);
                if (dhB > NUM_HUES / 2)
                {
                    dhB = NUM_HUES - dhB;
                }
                double backingB = Math.Max(0, 1 - dhB * dhB * 0.0125);
                percWB[j] += backingB*percWB[j];
            }

            double totalA = percWA.Sum(c => c);
            double totalB = percWB.Sum(c => c);

            // The score is truncated rather than rounded and floored at 0. For example, unmatched
            // totals of 0.12 and 0.3 give 70.
            return (int)(Math.Max(0, 1 - Math.Max(totalA, totalB)) * MAX_SCORE);
        }
    }

    /// <summary>
    /// Collects one pocket's region scores and turns them into averaged scores and a detected
    /// state. CalculateScoresAndDetectedState must run after all regions are added.
    /// </summary>
    class PocketScoreData
    {
        private const int MAX_SCORE = 100;
        private const int MIN_SCORE_DIFFERENCE = 5;

        public int TotalDetectedPixels;
        public bool ToolCompletelySeen;
        public int MinDisqualifyingRegionPixelCount;
        public int AbsentScore;
        public int PresentScore;
        public int BestPresentScoreIndex;
        public bool AbsentSignatureGuess;
        public int MinAbsentScore;
        public int WeightedAbsentScore;
        public int[] MinPresentScores;
        public int[] WeightedPresentScores;
        public int[] ViewedRegions;
        public bool[] DisqualifiedPresentScores;
        public int Tolerance;
        public bool FatalError;

        public PocketScoreData(ToolPocket pocket, int numCameras)
        {
            FatalError = false;
            TotalDetectedPixels = 0;
            AbsentScore = 0;
            PresentScore = 0;
            BestPresentScoreIndex = 0;
            ToolCompletelySeen = true;
            AbsentSignatureGuess = false;
            // The threshold is a quarter of the average region pixel count. For example, regions
            // of 400 and 1200 pixels give 0.25*1600/2 = 200.
            MinDisqualifyingRegionPixelCount = (int)Math.Round(0.25 * pocket.regions.Sum(r => r.pixelCount) / pocket.regions.Count());
            // The minimums start at the top score, so a region is needed to lower them.
            MinAbsentScore = MAX_SCORE;
            MinPresentScores = new int[3];
            WeightedAbsentScore = 0;
            for (int i = 0; i < MinPresentScores.Length; i++)
            {
                MinPresentScores[i] = MAX_SCORE;
            }
            WeightedPresentScores = new int[3];
            DisqualifiedPresentScores = new bool[3];
            ViewedRegions = new int[numCameras];
            Tolerance = pocket.tolerance;
        }

        /// <summary>
        /// A score is usable only when its worst large-region score exceeds 100 - 2*Tolerance. For
        /// example, tolerance 10 requires every minimum to be above 80.
        /// </summary>
        public DetectedState CalculateScoresAndDetectedState()
        {
            if (FatalError)
                return DetectedState.StateAbnormal;

            if (TotalDetectedPixels == 0)
                return DetectedState.StateNotInstalled;

            if (MinAbsentScore > MAX_SCORE - Tolerance * 2)
            {
                AbsentScore = (int)Math.Round(WeightedAbsentScore / (double)TotalDetectedPixels);
            }
            else
            {
                // A disqualified absent score becomes 0 instead of its average.
                AbsentScore = 0;
            }
            int bestWeight = 0;
            // Among the qualified present signatures, the one with the largest weighted sum wins.
            // If none qualify or all sums are zero, PresentScore becomes 0.
            for (int i = 0; i < 3; i++)
            {
                if (MinPresentScores[i] > MAX_SCORE - Tolerance * 2)
                {
                    if (WeightedPresentScores[i] > bestWeight)
                    {
                        bestWeight = WeightedPresentScores[i];
                        BestPresentScoreIndex = i;
                    }
                }
                else
                {
                    DisqualifiedPresentScores[i] = true;
                }
            }
            PresentScore = (int)Math.Round(bestWeight / (double)TotalDetectedPixels);

            return this.ScoresToDetectedState();
        }

        private DetectedState ScoresToDetectedState()
        {
            // For example, with a stored absent signature and tolerance 10, present 93 against
            // absent 80 is correct, but present 90 is not, because 100 - 90 is not below 10.
            if ((!AbsentSignatureGuess && PresentScore > AbsentScore + MIN_SCORE_DIFFERENCE && MAX_SCORE - PresentScore < Tolerance) ||
                (AbsentSignatureGuess && PresentScore > AbsentScore - MIN_SCORE_DIFFERENCE))
            {
                return DetectedState.StateCorrect;
            }
            // With a guessed absent score, missing needs absent >= present and absent above 100
            // minus half the tolerance, using integer halving. For example, absent 97, present 91
            // and tolerance 10 gives missing.
            if ((!AbsentSignatureGuess && AbsentScore >= PresentScore + MIN_SCORE_DIFFERENCE && MAX_SCORE - AbsentScore < Tolerance) ||
                (AbsentSignatureGuess && AbsentScore >= PresentScore && MAX_SCORE - AbsentScore < Tolerance / 2))
            {
                return DetectedState.StateMissing;
            }
            // Scores close together, or too far from the top score, are reported as abnormal.
            return DetectedState.StateAbnormal;
        }
    }
}
