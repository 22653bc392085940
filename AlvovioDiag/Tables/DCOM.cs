using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row for each DCOM application setting. All fields are strings except
    /// AuthenticationLevel, which is stored as an int.
    /// </summary>
    public class DCOM: TableRow<DCOM, DCOMTbl>
    {
        /// <summary>
        /// The AppID value turns on the application's DCOM properties.
        /// </summary>
        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.AppID_LTH)]
        public string AppID{get; set;}

        /// <summary>
        /// Specifies the authentication level to be used with the specified application. 
        /// </summary>
        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.AuthenticationLevel_LTH)]
        public int AuthenticationLevel{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.Caption_LTH)]
        public string Caption{get; set;}

        /// <summary>
        /// Specifies the custom surrogate, if any, used with the specified application. 
        /// </summary>
        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.CustomSurrogate_LTH)]
        public string CustomSurrogate{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.Description_LTH)]
        public string Description{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.EnableAtStorageActivation_LTH)]
        public string EnableAtStorageActivation{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.LocalService_LTH)]
        public string LocalService{get; set;}

        /// <summary>
        /// Specifies the name of the host computer where the specified application resides, if the application isn't local.
        /// </summary>
        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.RemoteServerName_LTH)]
        public string RemoteServerName{get; set;}

        /// <summary>
        /// Specifies the account that identifies the user to be used in launching the specified application.
        /// </summary>
        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.RunAsUser_LTH)]
        public string RunAsUser{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.ServiceParameters_LTH)]
        public string ServiceParameters{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.SettingID_LTH)]
        public string SettingID{get; set;}

        [FieldProperty(typeof(DCOMTbl), DCOMTbl.Fields.UseSurrogate_LTH)]
        public string UseSurrogate{get; set;}
    };
}
