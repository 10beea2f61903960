/*
 * Declares three private string constants, each holding a sequence name that mirrors its
 * identifier; being private, they can only be referenced inside SequenceConstants.
 */
using System;

namespace ProLink.DeviceUI
{
    public class SequenceConstants
    {
        private const String MAOUTPUT4MATRIMOUTPUTSCREENSEQUENCE = "MAOutput4MATrimOutputScreenSequence";
        private const String MAOUTPUT20MATRIMINPUTSCREENSEQUENCE = "MAOutput20MATrimInputScreenSequence";
        private const String MAOUTPUT20MATRIMOUTPUTSCREENSEQUENCE = "MAOutput20MATrimOutputScreenSequence";
    }
}
