using System;
using System.Collections.Generic;
using System.Linq;
using ThingMagic;
using AlriTra.Common;

namespace LockerHW
{
    public partial class TagReader
    {
        private Reader mReader;

        /// <summary>
        /// Method to be called by any call to a public method that assumes it's starting
        /// out unitialized.  Returns true if the initialization is a success.
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            bool ok = false;

            try
            {
                // Create Reader object, connecting to physical device.
                // Wait for the device to become available if necessary for at most 80 sec and try every 10 seconds
                Log.Write("Initializing Tag Reader");

                bool keepTrying = true;
                int maxWaitForTagReaderTime = 80000;
                int timeBetweenConnectAttemptsTime = 10000;
                int elapsedWaitTime = 0;

                while (keepTrying)
                {
                    try
                    {
                        mReader = Reader.Create(Environment.GetEnvironmentVariable("ATC_RFID_READER_URI") ?? "tmr://172.17.2.30");
                        mReader.Connect();
                        Log.Write("Connected to Tag Reader after waiting {0} seconds", elapsedWaitTime / 1000);
                        break;
                    }
                    catch (Exception)
                    {
                        // We don't care about exceptions while looping here.
                    }

                    // The attempt at 0 seconds plus one attempt after each 10-second wait up to
                    // the 80-second mark gives 9 connect attempts, and about 80 seconds pass
                    // before the timeout exception. Each failed attempt leaves the created reader
                    // undisposed in mReader.
                    if (elapsedWaitTime < maxWaitForTagReaderTime)
                    {
                        System.Threading.Thread.Sleep(timeBetweenConnectAttemptsTime);
                        elapsedWaitTime += timeBetweenConnectAttemptsTime;
                    }
                    else
                    {
                        throw new Exception("Timeout connecting to RFID reader");
                    }
                }

                // A reader with no region set is given the first region it supports, and a reader
                // that lists none fails initialization.
                if ((Reader.Region)mReader.ParamGet("/reader/region/id") == Reader.Region.UNSPEC)
                {
                    Reader.Region[] supportedRegions = (Reader.Region[])mReader.ParamGet("/reader/region/supportedRegions");
                    if (supportedRegions.Length < 1)
                    {
                        throw new FAULT_INVALID_REGION_Exception();
                    }
                    mReader.ParamSet("/reader/region/id", supportedRegions[0]);
                }

                LogReaderInfo();

                // Configures parameters.
                ConfigureRfidParams(Gen2.Session.S1, Gen2.Tari.TARI_25US, Gen2.LinkFrequency.LINK250KHZ, 7, Gen2.TagEncoding.M4, Gen2.Target.A);

                LogReaderInfo();
                ok = true;

            }
            catch (Exception e)
            {
                Log.Write(e);
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Helper method to get the port numbers of the antennae that the locker firmware detects.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> GetConnectedAntennaePorts()
        {
            return (int[])mReader.ParamGet("/reader/antenna/connectedPortList");
        }

        /// <summary>
        /// Sets what ports are scanned on subsequent tag with ReadTags
        /// </summary>
        /// <param name="targets"></param>
        public void SetAntennaeTargets(IEnumerable<int> targets)
        {
            List<ReadPlan> planList = new List<ReadPlan>();

            // An empty port list falls back to separate plans for ports 1 and 2, the same fallback
            // DiagnosticsScan uses. Each port gets its own plan, all with weight 100.
            if (targets.Count() > 0)
            {
                foreach (int port in targets)
                {
                    Log.Write("Detected antenna on port {0}", port);
                    planList.Add(new SimpleReadPlan(new List<int> {port},
                        TagProtocol.GEN2, (TagFilter)null, 100));
                }
            }
            else
            {
                planList.Add(new SimpleReadPlan(new List<int> { 1 },
                    TagProtocol.GEN2, (TagFilter)null, 100));
                planList.Add(new SimpleReadPlan(new List<int> { 2 },
                    TagProtocol.GEN2, (TagFilter)null, 100));
            }

            SetReadPlan(new MultiReadPlan(planList));
        }

        private void SetMultiReadPlan(List<ReadPlan> planList)
        {
            if (planList == null || planList.Count == 0)
            {
                throw new ArgumentException("Cannot set null or empty read plan");
            }
            SetReadPlan(new MultiReadPlan(planList));
        }

        private void SetReadPlan(ReadPlan plan)
        {
            mReader.ParamSet("/reader/read/plan", plan);
            LogReaderInfo();
        }

        private void VerifyOperation()
        {
            // Reset the reader if normal read calls fail
            try
            {
                // Attempt to read reader info
                Log.Write("Operation Verified - Hardware: {0}\n",
                    mReader.ParamGet("/reader/version/hardware"));
            }
            catch (ReaderException ex)
            {
                Log.Write("Failed to talk to the reader. Trying to recover... {0}", ex);
                // Recovery tears down the reader and reconnects, which can block for up to about
                // 80 seconds. If reconnecting fails, mReader holds the last reader created, not
                // connected, and the caller's read then throws; it is null only when no reader
                // could be created from the address.
                Dispose();
                Initialize();
            }
        }

        private void ConfigureRfidParams(Gen2.Session session,
            Gen2.Tari tari,
            Gen2.LinkFrequency blf,
            byte staticQ,
            Gen2.TagEncoding tagEncoding,
            Gen2.Target target)
        {
            try
            {
                Log.Write("Writing tag reader configuration values: \n session: {0}\n tari: {1}\n blf: {2}\n staticQ: {3}\n tagEncoding: {4}\n target: {5}",
                        session, tari, blf, staticQ, tagEncoding, target);

                // Set radio power to highest level
                mReader.ParamSet("/reader/radio/readPower", 3000);

                // Antenna and read plan
                SetAntennaeTargets(GetConnectedAntennaePorts());

                mReader.ParamSet("/reader/gen2/blf", blf);
                Gen2.LinkFrequency tmpblf = (Gen2.LinkFrequency)mReader.ParamGet("/reader/gen2/blf");
                // Each Gen2 setting is read back after it is written. A mismatch is only logged,
                // so initialization still succeeds with the value the reader kept.
                if (tmpblf != blf)
                {
                    Log.Write(Log.Type.ExceptionToLog, "Tag reader blf of {0} does not match desired set value of {1}", tmpblf, blf);
                }

                mReader.ParamSet("/reader/gen2/session", session);
                Gen2.Session tmpsession = (Gen2.Session)mReader.ParamGet("/reader/gen2/session");
                if (tmpsession != session)
                {
                    Log.Write(Log.Type.ExceptionToLog, "Tag reader session {0} does not match desired value of {1}", tmpsession, session);
                }

                mReader.ParamSet("/reader/gen2/target", target);
                Gen2.Target tmptarget = (Gen2.Target)mReader.ParamGet("/reader/gen2/target");
                if (tmptarget != target)
                {
                    Log.Write(Log.Type.ExceptionToLog, "Tag reader target {0} does not match desired value of {1}", tmptarget, target);
                }

                mReader.ParamSet("/reader/gen2/tagencoding", tagEncoding);
                Gen2.TagEncoding tmptagEncoding = (Gen2.TagEncoding)mReader.ParamGet("/reader/gen2/tagencoding");
                if (tmptagEncoding != tagEncoding)
                {
                    Log.Write(Log.Type.ExceptionToLog, "Tag reader tag encoding {0} does not match desired value of {1}", tmptagEncoding, tagEncoding);
                }

                // Q
                mReader.ParamSet("/reader/gen2/q", new Gen2.DynamicQ());

                mReader.ParamSet("/reader/gen2/tari", tari);
                Gen2.Tari tmptari = (Gen2.Tari)mReader.ParamGet("/reader/gen2/tari");
                if (tmptari != tari)
                {
                    Log.Write(Log.Type.ExceptionToLog, "Tag reader tari {0} does not match desired value of {1}", tmptari, tari);
                }

            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ExceptionToLog, "\n\nFailed to configure rfid tag reader parameters: {0}\n\n", e);
            }
        }


        public void Dispose()
        {
            if (mReader != null)
            {
                mReader.Destroy();
                mReader.Dispose();
                mReader = null;
            }
        }

        /// <summary>
        /// Reads all the tags currently in the field of the reader and returns identifiers.
        /// </summary>
        /// <param name="milliSecondsToRead">number of milliseconds to read</param>
        /// <returns>List of epc strings read in the time period given.</returns>
        public List<string> ReadTags(int milliSecondsToRead)
        {
            List<string> readData = new List<string>();

            if (mReader != null)
            {
                TagReadData[] tagReads = mReader.Read(milliSecondsToRead);
                foreach (TagReadData tag in tagReads)
                {
                    readData.Add(tag.EpcString);
                }
            }
            return readData;
        }

        /// <summary>
        /// Reads all the tags currently in the field of the reader.
        /// </summary>
        /// <param name="milliSecondsToRead">number of milliseconds to read</param>
        /// <returns>List of the tags read, with read count and signal strength.</returns>
        public List<RfidTagReadInfo> ReadTagsWithDetails(int milliSecondsToRead)
        {
            // This can re-create mReader; the null check that follows covers a recovery that
            // could not create a reader.
            VerifyOperation();

            List<RfidTagReadInfo> readData = new List<RfidTagReadInfo>();

            if (mReader != null)
            {
                TagReadData[] tagReads = mReader.Read(milliSecondsToRead);
                foreach (TagReadData tag in tagReads)
                {
                    readData.Add(new RfidTagReadInfo() { EpcTag = tag.EpcString, ReadCount = tag.ReadCount, Rssi = tag.Rssi });
                }
            }
            return readData;
        }

    }
}
