/*
 * Holds a fixed set of subchannel objects built on one shared link and exposes them as links
 * through a one-based indexer and plain enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CYVENIA.Communication;
namespace CYVENIA.Meteo.D627103
{
    class D627103SubchannelList : IEnumerable 
    {
        D625103Subchannel[] Subchannels = new D625103Subchannel[D627103SubchannelList.NumberOfSubchannels];
        public D627103SubchannelList(ILink iLink)
        {
            
            for (int i = 0; i < Subchannels.Length; i++)
            {
                // Each subchannel gets the shared link and its zero-based slot number.
                Subchannels[i] = new D625103Subchannel(iLink, i);
            }
        }

        public ILink this[int subchannel]
        {
            get
            {
                // Valid indexes run from 1 to the array length, and index 1 maps to slot 0. With
                // eight slots, 0 and 9 both throw.
                if (subchannel > 0 && subchannel <= Subchannels.Length)
                    return Subchannels[subchannel - 1];
                else
                    throw new ArgumentOutOfRangeException("Subchannel");
            }
        }
        
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return Subchannels.GetEnumerator();
        }

        internal static int NumberOfSubchannels { get { return 8; } }
        public int Count { get { return Subchannels.Length; } }

    }
}
