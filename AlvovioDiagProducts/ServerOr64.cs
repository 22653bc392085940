/*
 * Records in the EPClient.ServerOr64 setting whether the system found for the execution directory
 * is 64-bit, and the setting is written on every path.
 */
using System;
using System.Linq;

using static Alvovio.Diag.Framework.SdOs;
using Diag = Alvovio.Diag;
using Alvovio.Diag.Products;
using Status = Alvovio.Diag.Tables.SdCmdTbl.Status;
using Alvovio.Diag.Os;
using static Alvovio.Diag.Tables.FsFiles;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Tables.SdProdSettingTbl;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
	public class ServerOr64 : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Failure;
			string name = "EPClient.ServerOr64";
			State state = State.Unknown;
			try
			{
                SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // Either an x64 architecture or a Windows64 platform type gives Yes, and anything
                // else gives No. An exception leaves Unknown and returns Error.
                if (system.Architecture == Framework.SdOs.OsArchitecture.x64 || system.PlatformType == Framework.SdOs.OsPlatformType.Windows64)
                {
                    state = State.Yes;
                }
                else
                {
                    state = State.No;
                }
                sts = Status.Success;
			}
			catch (Exception)
			{
				sts = Status.Error;
			}
			new SdProdSetting(name, state, "EPClient").Write(Db);
			return sts;
		}

	}
}
