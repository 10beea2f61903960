/*
 * Marker strings for report templates, each one a name wrapped in '#'. ReportConstants holds the
 * full set. ReportConsts repeats many of the same strings and adds a few of its own, so a template
 * that uses a shared marker matches whichever class supplies it. A constant's name and the text it
 * holds do not always agree, so a template must contain the value as written, not the constant's
 * name.
 */
namespace ProLink.DeviceUI
{    
    /// <summary>
    /// The closing '#' keeps markers with a common start apart: '#SENSOR#' is not contained in
    /// '#SENSOR_PASS#', and '#TITLE#' is not contained in '#TITLEBACKGROUND#', so a search for one
    /// never hits the other.
    /// </summary>
    public static class ReportConstants
    {
        /// <summary>
        /// '#PREVIOUS_RESULT_LIST#' (PREVIOUS_RESULT_LIST below) is not found inside this value,
        /// because here '_TABLE' comes before the closing '#'.
        /// </summary>
        public const string PREVIOUSRESULTLISTTABLE = "#PREVIOUS_RESULT_LIST_TABLE#";
        public const string VELLEDEXLOG = "#VELLEDEXLOG#";
        public const string CANCELNEW ="#CANCELNEW#";
        public const string LEGENDIMG1 = "#LEGENDIMG1#";
        public const string LEGENDIMG2 = "#LEGENDIMG2#";
        public const string LEGENDIMG3 = "#LEGENDIMG3#";
        public const string LEGENDIMG4 = "#LEGENDIMG4#";

        public const string MMILOG = "#MMILOG#";
        public const string ABORTIMAGE = "#ABORTIMAGE#";
        public const string TITLE = "#TITLE#";
        /// <summary>
        /// SYMCOLOR and its numbered forms differ only by the digit before the closing '#', so each
        /// marker must be matched in full, including that '#'.
        /// </summary>
        public const string SYMCOLOR = "#SYMCOLOR#";

        public const string SYMCOLOR1 = "#SYMCOLOR1#";

        public const string SYMCOLOR2 = "#SYMCOLOR2#";

        public const string SYMCOLOR3 = "#SYMCOLOR3#";


        public const string TITLEBACKGROUND = "#TITLEBACKGROUND#";
        /// <summary>
        /// '#DATE#' and '#TIME#' are separate from the '#Date_Time#' header marker further down,
        /// which differs both in case and by its underscore.
        /// </summary>
        public const string DATE = "#DATE#";
        public const string TIME = "#TIME#";
        public const string DETAILS_TITLE = "#DETAILS_TITLE#";
        public const string STATUS_TITLE = "#STATUS_TITLE#";
        public const string SENSOR = "#SENSOR#";
        public const string SENSOR_PASS = "#SENSOR_PASS#";
        public const string SENSOR_FAIL = "#SENSOR_FAIL#";
        public const string TRANSIMTTER_ELECTRONIC = "#TRANSIMTTER_ELECTRONIC#";
        public const string TRANSIMTTER_ELECTRONIC_PASS = "#TRANSIMTTER_ELECTRONIC_PASS#";
        public const string TRANSIMTTER_ELECTRONIC_FAIL = "#TRANSIMTTER_ELECTRONIC_FAIL#";
        public const string UCCA = "#UCCA#";
        public const string UCCA_PASS = "#UCCA_PASS#";
        public const string UCCA_FAIL = "#UCCA_FAIL#";
        public const string MAINTEANCE_ALARMS = "#MAINTEANCE_ALARMS#";
        public const string MAINTEANCE_ALARMS_PASS = "#MAINTEANCE_ALARMS_PASS#";
        public const string MAINTEANCE_ALARMS_FAIL = "#MAINTEANCE_ALARMS_FAIL#";
        public const string OTHER_ALARMS = "#OTHER_ALARMS#";
        public const string OTHER_ALARMS_PASS = "#OTHER_ALARMS_PASS#";
        public const string OTHER_ALARMS_FAIL = "#OTHER_ALARMS_FAIL#";
        public const string SD_CARD_STATUS = "#SD_CARD_STATUS#";
        public const string SD_CARD_STATUS_PASS = "#SD_CARD_STATUS_PASS#";
        public const string SD_CARD_STATUS_FAIL = "#SD_CARD_STATUS_FAIL#";
        public const string MULTIPHASE_SEVERITY_STATUS = "#MULTIPHASE_SEVERITY_STATUS#";
        /// <summary>
        /// The value contains _STATUS_, which the constant name leaves out, so a template must use
        /// '#MULTIPHASE_SEVERITY_STATUS_PASS#'; the FAIL entry below follows the same pattern.
        /// </summary>
        public const string MULTIPHASE_SEVERITY_PASS = "#MULTIPHASE_SEVERITY_STATUS_PASS#";
        public const string MULTIPHASE_SEVERITY_FAIL = "#MULTIPHASE_SEVERITY_STATUS_FAIL#";
        public const string FLOWRANGE = "#FLOWRANGE#";
        public const string FLOWRANGE_PASS = "#FLOWRANGE_PASS#";
        public const string FLOWRANGE_FAIL = "#FLOWRANGE_FAIL#";
        public const string CONFIGURATION_CHANGED = "#CONFIGURATION_CHANGED#";
        public const string CONFIGURATION_CHANGED_YES = "#CONFIGURATION_CHANGED_YES#";
        public const string CONFIGURATION_CHANGED_NO = "#CONFIGURATION_CHANGED_NO#";
        public const string ZERO_CHANGED = "#ZERO_CHANGED#";
        public const string ZERO_CHANGED_YES = "#ZERO_CHANGED_YES#";
        public const string ZERO_CHANGED_NO = "#ZERO_CHANGED_NO#";
        public const string PREVIOUS_RESULT_LIST = "#PREVIOUS_RESULT_LIST#";
        /// <summary>
        /// STATUS_LIST and its numbered forms, like the GRAPHLEGEND and GRAPHSYMBOL groups, are
        /// told apart only by the character before the closing '#'.
        /// </summary>
        public const string STATUS_LIST = "#STATUS_LIST#";
        public const string STATUS_LIST1 = "#STATUS_LIST1#";
        public const string STATUS_LIST2 = "#STATUS_LIST2#";

        public const string GRAPH_PATH = "#GRAPH_PATH#";
        /// <summary>
        /// Unlike most markers here, this one is mixed case, and .NET string comparison and Replace
        /// are ordinal and case-sensitive by default, so '#mvgraphtitle#' would not match it.
        /// </summary>
        public const string GRAPHTITLE = "#MVGraphTitle#";



        public const string SUBHEADER1 = "#SUBHEADER1#";
        public const string SUBHEADER2 = "#SUBHEADER2#";

        public const string GRAPHLEGEND = "#GRAPHLEGEND#";
        public const string GRAPHLEGEND1 = "#GRAPHLEGEND1#";
        public const string GRAPHLEGEND2 = "#GRAPHLEGEND2#";
        public const string GRAPHLEGEND3 = "#GRAPHLEGEND3#";

        public const string GRAPHSYMBOL = "#GRAPHSYMBOL#";
        public const string GRAPHSYMBOL1 = "#GRAPHSYMBOL1#";
        public const string GRAPHSYMBOL2 = "#GRAPHSYMBOL2#";
        public const string GRAPHSYMBOL3 = "#GRAPHSYMBOL3#";

        /// <summary>
        /// These header markers use mixed-case names inside the '#', so template text must keep the
        /// exact casing and underscores, as in '#Date_Time#'.
        /// </summary>
        public const string PREVIOUSTESTRESULT = "#PreviousTestResults#";
        public const string RUNUMBERHEADER = "#RunNumber#";
        public const string DATETIMEHEADER = "#Date_Time#";
        public const string RESULTHEADER = "#Result#";
        public const string REASONHEADER = "#Reason#";


        public const string MVUSERNOTE = "#MVUserNote#";




        public const string REPORTTITLE = "#REPORTTITLE#";

        /// <summary>
        /// CUSTOMERINFO1 and CUSTOMERINFO12 share a start, but the closing '#' stops
        /// '#CUSTOMERINFO1#' from matching inside '#CUSTOMERINFO12#'.
        /// </summary>
        public const string CUSTOMERINFO1 = "#CUSTOMERINFO1#";

        public const string CUSTOMERINFO12 = "#CUSTOMERINFO12#";

        public const string TRANSMITTERINFO = "#TRANSMITTERINFO#";
        public const string SENSORINFO = "#SENSORINFO#";
        public const string FLOWCONFIGINFO = "#FLOWCONFIGINFO#";
        public const string SENSOROPERATINGINFO = "#SENSOROPERATINGINFO#";
        public const string DENSITYINFO = "#DENSITYINFO#";

        public const string VERSIONINFO = "#VERSIONINFO#";

        public const string CUSTOMERSIGNATURE = "#CustomerSignature#";
        /// <summary>
        /// Several signature markers hold shorter text than their names suggest:
        /// CUSTOMERSIGNATURELINE is '#CUSTOMERLINE#', WITNESSSIGNLINE is '#WITNESSLINE#' and
        /// TESTEDBYSIGNATURELINE is '#TESTEDBYLINE#'.
        /// </summary>
        public const string CUSTOMERSIGNATURELINE = "#CUSTOMERLINE#";
        public const string WITNESSSIGN = "#WITNESSSIGN#";
        public const string WITNESSSIGNLINE = "#WITNESSLINE#";

        public const string TESTEDBYSIGNATURE = "#TestedBySignature#";
        public const string TESTEDBYSIGNATURELINE = "#TESTEDBYLINE#";
        /// <summary>
        /// VERSIONINFO and VERSIONINFOSTRING are separate markers: '#VERSIONINFO#' is upper case
        /// and '#Versioninformation#' is mixed case.
        /// </summary>
        public const string VERSIONINFOSTRING = "#Versioninformation#";


        public const string NOTEMSG = "#Notemsg#";

        /// <summary>
        /// The four mixed-case condition strings here and the upper-case INFO markers above them
        /// are separate markers; ReportConsts repeats both sets with identical text.
        /// </summary>
        public const string TESTCONSTRING = "#TestConditionReport#";
        public const string FLOWCONFIGSTRING = "#FlowConfiguration#";
        public const string SENSOROPERATINGSTRING = "#SensorOperatingConditions#";
        public const string DENSITYCONFIGSTRING = "#DensityConfiguration#";
        


        /// <summary>
        /// These pass, fail and abort markers share the '#ReportParameter' prefix, but each ends at
        /// its own '#', so they stay distinct when searched for one at a time.
        /// </summary>
        public const string ACTIONHEADER = "#ReportParameterActionHeader#";

        public const string ACTIONDESC = "#ReportParameterActionDesc#";

        public const string PASSTEXT = "#ReportParameterPassText#";

        public const string PASSDESC = "#ReportParameterPassDesc#";

        public const string FAILTEXT = "#ReportParameterFailText#";

        public const string FAILDESC = "#ReportParameterFailDesc#";

        public const string RECOMMENDEDACTION = "#RECOMMENDEDACTIONS#";



        public const string FLOWRATEDIAGNOSTIC  = "#FlowRateDiagnostic#";

        public const string FLOWRATEDIAGNOSTICDESC = "#FlowRateDiagnosticDesc#";

        public const string ABORTTEXT = "#ReportParameterAbortText#";
        
        public const string ABORTDESC = "#ReportParameterAbortDesc#";
        public const string SCHEDULECOLOR = "#SCHEDULECOLOR#";

        /// <summary>
        /// SCHEDULETIME holds '#SCHEDULESTRING#', not text named after the constant itself.
        /// </summary>
        public const string SCHEDULETIME = "#SCHEDULESTRING#";










        public const string OPTIMALFLOW = "#OptimalFlow#";


        public const string RECOMMENDATIONS = "#Recommendations#";

        public const string OPTIMALFLOWDESC = "#OptimalFlowDesc#";

        public const string RECOMMENDATIONSDESC = "#RecommendationsDesc#";

        public const string VERIFYZERO = "#VerifyZero#";

        public const string VERIFYZERODESC = "#VerifyZeroDesc#";

        public const string RECOMMENDATIONSDESC1 = "#RecommendationsDesc1#";

        public const string FLOWRATELOW = "#FlowRateLow#";

        public const string FLOWRATELOWDESC = "#FlowRateLowDesc#";

        public const string RECOMMENDATIONSDESC2 =  "#RecommendationsDesc2#";

        public const string MULTIPHASESEVDIAG = "#MultiphaseSevDiag#";

        public const string  MULTIPHASESEVDIAGDESC = "#MultiphaseSevDiagDesc#";

        public const string SINGLEPHASEFLOW = "#SinglePhaseFlow#";

        public const string SINGLEPHASEFLOWDESC = "#SinglePhaseFlowDesc#";

        public const string MODERATETWOPHASE = "#ModerateTwoPhase#";

        public const string MODERATERECDESC = "#ModerateRecDesc#";

        public const string SEVERETWOPHASEFLOW = "#SevereTwoPahseFlow#";

        public const string SEVERETWOPHASEFLOWDESC = "#SevereTwoPahseFlowDesc#";

        public const string SEVERETWOPHASERECDESC = "#SeverTwoPhaseRecDesc#";

        public const string MODERATETWOPHASEDESC = "#ModerateTwoPhaseDesc#";

        public const string CONFIGURATIONDIAGNOSTIC = "#ConfigurationDiagnostic#";

        public const string CONFIGURATIONDIAGNOSTICDESC = "#ConfigurationDiagnosticDesc#";

        public const string CONFIGURATIONRECDESC = "#ConfiguratonRecDesc#";

        public const string ZEROCHANGEDIAGNOSTIC = "#ZeroChangeDiag#";

        public const string ZEROCHANGEDIAGNOSTICDESC = "#ZeroChangeDiagDesc#";

        public const string ZEROCHANGEDIAGNOSTIRECCDESC = "#ZeroChangeDiagRecDesc#";

        public const string PROLINKIIIBASICTEXT = "#ProLinkIIIBasic#";

        public const string PATH = "#Path#";

        public const string FIELDREFERENCEPOINTSTRING = "#FieldReferencePointInformation#";
        /// <summary>
        /// '#FieldReferencePointInformation#' and '#FIELDREFERENCEPOINTINFO#' are distinct markers
        /// that differ in both case and length.
        /// </summary>
        public const string FIELDREFERENCEPOINTINFO = "#FIELDREFERENCEPOINTINFO#";

        public const string BACKGROUND = "#BACKGROUND#";

        public const string METHOD = "#METHOD#";

        public const string METHODDESCRIPTIONNOTE = "#MethodDescriptionNote#";


        public const string REPORTRESULT = "#REPORTRESULT#";

        public const string DIAGNOSTICRESULTS = "#DIAGNOSTICRESULTS#";

        public const string ALERTMESSAGE = "#ALERTMESSAGE#";
        public const string CURRENTALERTS = "#CURRENTALERTS#";




        public const string CONFIGURATIONZEROCHANGES = "#CONFIGURATIONZEROCHANGES#";
        


        public const string CALIBRATIONCOEFFIENT = "#CALIBRATIONCOEFFIENT#";
        public const string ZEROCOEFFIENT = "#ZEROCOEFFIENT#";
        public const string NOCHANGE = "#NOCHANGE#";
        public const string YESCHANGE = "YESCHANGE";
        public const string PROCESSEFFECTS = "#PROCESSEFFECTS#";

        public const string CUSTOMERIDENTIFICATION = "#CUSTOMERIDENTIFICATION#";
        public const string METERINFORMATION = "#METERINFORMATION#";
    }

    /// <summary>
    /// ReportConsts repeats the shared markers with identical text, so a marker such as '#DATE#' is
    /// the same string whichever class a caller names. Its own additions cover found data, samples,
    /// identification, and signature and company lines.
    /// </summary>
    public static class ReportConsts
    {
        public const string VELLEDEXLOG              = "#VELLEDEXLOG#";
        public const string REPORTTITLE             = "#REPORTTITLE#";
        public const string MMILOG			        = "#MMILOG#";
        public const string DATE                    = "#DATE#";
        public const string TIME                    = "#TIME#";
        public const string TITLE                   = "#TITLE#";
        public const string TITLEBACKGROUND         = "#TITLEBACKGROUND#";
        public const string ASFOUNDDATA				= "#ASFOUNDDATA#";
        /// <summary>
        /// These three markers are mixed case inside the '#' and must appear in a template with
        /// exactly that casing.
        /// </summary>
        public const string SamplesData			    = "#SamplesData#";
        public const string DeviceIdentification	= "#DeviceIdentification#";
        public const string SensorIdentification	= "#SensorIdentification#";

        public const string TESTCONSTRING = "#TestConditionReport#";
        public const string FLOWCONFIGSTRING = "#FlowConfiguration#";
        public const string SENSOROPERATINGSTRING = "#SensorOperatingConditions#";
        public const string DENSITYCONFIGSTRING = "#DensityConfiguration#";

        public const string FLOWCONFIGINFO = "#FLOWCONFIGINFO#";
        public const string SENSOROPERATINGINFO = "#SENSOROPERATINGINFO#";
        public const string DENSITYINFO = "#DENSITYINFO#";

        public const string VERSIONINFO = "#VERSIONINFO#";

        public const string VERSIONINFOSTRING = "#Versioninformation#";


        public const string CUSTOMERSIGNATURE = "#CustomerSignature#";
        public const string CUSTOMERSIGNATURELINE = "#CUSTOMERLINE#";
        /// <summary>
        /// '#SIGNATURE#' is not contained in '#SIGNATURELINE#', and '#COMPANY#' is not contained in
        /// '#COMPANYLINE#', because each is closed by its own '#'.
        /// </summary>
        public const string SIGNATURE = "#SIGNATURE#";
        public const string SIGNATURELINE = "#SIGNATURELINE#";
        public const string COMPANY = "#COMPANY#";
        public const string COMPANYLINE = "#COMPANYLINE#";


    }
}
