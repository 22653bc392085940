using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework.Grid
{
	/// <summary>
	/// Cell that shows a status icon. The icon's width and height follow Size, and the default size
	/// is 24.
	/// </summary>
	public class StatusCell : Cell
	{
		public enum SizeType
		{
			Sizteen = 16,
			TwentyFour = 24
		}
		public SdRptTbl.StatusType Status
		{
			get;
			set;
		}

		public Thickness Margin
		{
			get;
			set;
		}

		public SizeType Size
		{
			get;
			set;
		}

		public int Width
		{
			get;
			set;
		}

		public int Height
		{
			get;
			set;
		}

		public string IconName
		{
			get
			{
				// The icon name is the status name followed by the pixel size. For example, a
				// status named Ok at size 16 gives "Ok16". A status has several names (Ok, Pass,
				// ...): its first declared one is taken, as ToString picks any of them.
				string name = Status.ToString();
				foreach (System.Reflection.FieldInfo statusField in typeof(SdRptTbl.StatusType).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
				{
					if (Status.Equals(statusField.GetValue(null))) { name = statusField.Name; break; }
				}
				return name + ((int)Size).ToString();
			}
		}

		public StatusCell()
		{
			this.SetIconSize(SizeType.TwentyFour);
		}

		public StatusCell(SdRptTbl.StatusType status) : this()
		{
			this.Status = status;
		}

		public StatusCell(SdRptTbl.StatusType status, SizeType size) : this()
		{
			this.Status = status;
			this.SetIconSize(size);
		}

		public StatusCell(SdRptTbl.StatusType status, Thickness margin) : this()
		{
			this.Status = status;
			this.Margin = margin;
		}

		/// <summary>
		/// Use this method rather than setting Size directly, so that Width and Height stay equal
		/// to Size.
		/// </summary>
		public void SetIconSize(SizeType size)
		{
			this.Size = size;
			this.Width = (int)size;
			this.Height = (int)size;
		}
	}
}
