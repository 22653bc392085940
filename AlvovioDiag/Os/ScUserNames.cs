using System;
using System.Runtime.InteropServices;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>Collecte la liste des noms d'utilisateurs de la machine au format interactif et réseau grâce à l'API GetComputerObjectName et GetUserNameEx.</summary>
    public class ScUserNames : Collector
    {
        #region Constant, Enum, Variable (Internal)
        /// <summary>Utilisé en paramètre pour spécifié le format d'affichage du nom d'utilisateur.
        /// Ici on récupère toutes les infos de compte utilisateur pour un chargement d'un maximum d'info.
        /// </summary>
        private enum UserNameFormats : int // Unknown=0, NameFullyQualifiedDN=1, NameSamCompatible=2, NameDisplay=3, NameUniqueId=6, NameCanonical=7, NameUserPrincipal=8, NameCanonicalEx=9, NameServicePrincipal=10, NameDnsDomain=12
        {
            /// <summary>
            /// Each value is passed as is to the native NameFormat parameter, so these numbers must
            /// keep matching the Windows name format constants.
            /// </summary>
            NameFullyQualifiedDN = 1, // User Name Format as "Fully qualified distinguished name".. somewhat like CN=My User, OU=Users, DC=Name, DC=Com but with inversed LDAP path.
            NameSamCompatible = 2, // User Name applied with security - Format DOMAIN\User
            NameDisplay = 3, // User Name Format as "Display name".. somewhat like TestDomain\User Name or TestDomain.Net/Users/User Name
            NameUniqueId = 6, // User Name Format as "GUID string enclosed in curly braces".. somewhat like {GUID}.. normally not populated
            NameCanonical = 7, // User Name Format as "Complete canonical name .. of the object".. somewhat like TestDomain.NET/Users/User Name
            NameUserPrincipal = 8, // User Name Format as Email ID
            NameCanonicalEx = 9, // User Name Format which depicts more details.. Canonical name.
            NameServicePrincipal = 10, // User Name Format possibly depicting who manages the users..
            NameDnsDomain = 12 // User Name Format as "DNS domain name and the SAM user name".. somewhat like TestDomain.NET\User
        };
        #endregion

        #region Function
        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetComputerObjectName([In]int NameFormat, [Out]StringBuilder lpNameBuffer, [In, Out]ref int lpnSize);

        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetUserNameEx([In]int NameFormat, [Out]StringBuilder lpNameBuffer, [In, Out]ref int lpnSize);
        #endregion

        #region Methode (Public, Internal, Private)
        /// <summary>Collecte les noms du compte de l'ordinateur dans tous les formats reconnus.</summary>
        public override SdCmdTbl.Status Run()
        {
            // Begin and end must stay paired; nothing here catches an exception, so a throw from
            // AddUserNames leaves the transaction open.
            Sql.TransactionBegin(Db); // Transaction plus rapide avec plusieurs insertions. Utile uniquement pour FireBird.
            // Collecte les noms d'utilisateurs au format interactif et réseau
            AddUserNames();
            Sql.TransactionEnd(Db); // Transaction plus rapide avec plusieurs insertions. Utile uniquement pour FireBird.
            return SdCmdTbl.Status.Completed;
        }

        /// <summary>Collecte toutes les formes de noms d'utilisateurs reconnue dans OS_VARS.</summary>
        private void AddUserNames()
        {
            // One OsVar instance is reused for every row, so each iteration must set VarType,
            // Value and Name again before Write.
            OsVar osUserNames = new OsVar(); osUserNames.SystemView = SystemView.Local; string value;
            // Only formats present on the machine are stored; values absent from the enum (such as
            // 0, 4, 5 and 11) are never queried, and each name is taken from the enum member name.
            foreach (int NameFormat in Enum.GetValues(typeof(UserNameFormats))) {
                osUserNames.VarType = OsVarTbl.VarType.UserObjectName_LT;
                value = GetComputerObjectName(NameFormat);
                // An empty or failed result writes no row, so the grid can show fewer rows than
                // there are formats.
                if (String.IsNullOrEmpty(value)) continue; // Passe au prochain
                osUserNames.Value = value;
                osUserNames.Name = Enum.GetName(typeof(UserNameFormats), NameFormat);
                osUserNames.Write(Db);
            }

            // Affiche la table des formats des noms d'utilisateurs
            {
                Sql SqlCmd = new Sql(Db, OsVarTbl.ToString());
                SqlCmd.AddFields(OsVarTbl.Name_LTH, OsVarTbl.Value_LTH);
                SqlCmd.AddOrderBy(OsVarTbl.Name_LTH, Sql.OrderBy.defaultOrder);
                // The filter string must match the name of OsVarTbl.VarType.UserObjectName_LT set
                // above, or the view comes out empty.
                SqlCmd.Where.And(OsVarTbl.Type_LTHD, SqlWhere.Operator.IsEqual, "UserObjectName_LT");
                ScGridView scGridView = new ScGridView(SqlCmd, Source, "Os_LT\\User_LT\\UserNames_LT");
                scGridView.Write(Db);
            }
        }
        #endregion

        #region Methode (Internal static)
        /// <summary>Obtenir un nom d'utilisateur.</summary>
        internal static string GetComputerObjectName(int Format)
        {
            // Buffer starts at MAX_PATH characters; a longer name makes the call fail, so that
            // format is then skipped rather than truncated.
            StringBuilder builder = new StringBuilder(Defines.MAX_PATH);
            int capacity = builder.Capacity;
            // On failure the result is empty, which the caller treats as "format not available";
            // the error code set by SetLastError is not read.
            if (!ScUserNames.GetComputerObjectName(Format, builder, ref capacity)) return String.Empty;
            return builder.ToString();
        }
        #endregion

        #region Methode (Internal static)
        /// <summary>Obtenir un nom d'utilisateur.</summary>
        internal static string GetUserName(int Format)
        {
            // Same MAX_PATH limit as GetComputerObjectName, but this returns the calling user's
            // name, not the machine account's.
            StringBuilder builder = new StringBuilder(Defines.MAX_PATH);
            int capacity = builder.Capacity;
            if (!ScUserNames.GetUserNameEx(Format, builder, ref capacity)) return String.Empty;
            return builder.ToString();
        }
        #endregion
    }
}
