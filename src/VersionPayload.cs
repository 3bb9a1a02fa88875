/*
 * Serializable release record: version, release time, download address, prerelease flag.
 */
using System;

namespace PriroTia.Common
{
    [Serializable]
    public class VersionPayload
    {
        public VersionNumber version;
        public long releasedOn;
        public string downloadUrl;
        public bool prerelease;
    }
}
