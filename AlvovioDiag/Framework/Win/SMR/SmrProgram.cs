using System;
using System.Collections;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.Win.SMR
{
	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for Program: a program (file, setting, ...) a
	/// scan found, with the engine's verdict and the action to take on it.
	/// </summary>
	public class SmrProgram : SymBase
	{
		private CSymBase<VProgram> _obj;

		internal SmrProgram(IntPtr inst) : this(new CSymBase<VProgram>(inst)) { }
		internal SmrProgram(CSymBase<VProgram> obj) : base(obj) { _obj = obj; }

		public Smr.ProgramType Type
		{
			get { return (Smr.ProgramType)_obj._vtbl.GetProgramType(Instance); }
		}

		/// <summary>
		/// The path or name of what was found.
		/// </summary>
		public string Target
		{
			get
			{
				using (SmrString target = new SmrString(_obj._vtbl.GetTarget(Instance)))
				{
					return (string)target;
				}
			}
		}

		public ProgramDisposition Disposition
		{
			get { return (ProgramDisposition)_obj._vtbl.GetDisposition(Instance); }
		}

		public SmrReason Reason
		{
			get { return (SmrReason)_obj._vtbl.GetReason(Instance); }
		}

		public SmrAction RecommendedAction
		{
			get { return (SmrAction)_obj._vtbl.GetRecommendedAction(Instance); }
		}

		/// <summary>
		/// What RemovePrograms or RestorePrograms does to this program.
		/// </summary>
		public SmrAction Action
		{
			get { return (SmrAction)_obj._vtbl.GetAction(Instance); }
			set { _obj._vtbl.SetAction(Instance, (int)value); }
		}

		/// <summary>
		/// The program as a file; throws for a program that is not a file.
		/// </summary>
		public SmrFileTarget AsFileTarget()
		{
			return new SmrFileTarget(_obj._vtbl.AsFileTarget(Instance));
		}

		public List<SmrSideEffect> GetSideEffects()
		{
			List<SmrSideEffect> sideEffects = new List<SmrSideEffect>();
			using (SmrObjectList list = new SmrObjectList(_obj._vtbl.GetSideEffects(Instance)))
			{
				foreach (IntPtr item in list.Items())
				{
					sideEffects.Add(new SmrSideEffect(item));
				}
			}
			return sideEffects;
		}
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for SideEffect: a registry key or value, or a
	/// boot record, changed by a program.
	/// </summary>
	public class SmrSideEffect : SymBase
	{
		private CSymBase<VSideEffect> _obj;

		internal SmrSideEffect(IntPtr inst) : this(new CSymBase<VSideEffect>(inst)) { }
		internal SmrSideEffect(CSymBase<VSideEffect> obj) : base(obj) { _obj = obj; }

		public SideEffectType Type
		{
			get { return (SideEffectType)_obj._vtbl.GetSideEffectType(Instance); }
		}

		public string Target
		{
			get
			{
				using (SmrString target = new SmrString(_obj._vtbl.GetTarget(Instance)))
				{
					return (string)target;
				}
			}
		}
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for ProgramList: the programs of one scan, in
	/// the order the engine found them. The list is passed back to the engine to act on them.
	/// </summary>
	public class SmrProgramList : SymBase, IEnumerable<SmrProgram>
	{
		private readonly List<SmrProgram> _programs = new List<SmrProgram>();

		internal SmrProgramList(IntPtr inst) : this(new SmrObjectList(inst)) { }

		private SmrProgramList(SmrObjectList list) : base(list.Object)
		{
			foreach (IntPtr item in list.Items())
			{
				_programs.Add(new SmrProgram(item));
			}
		}

		public int Count
		{
			get { return _programs.Count; }
		}

		public SmrProgram this[int index]
		{
			get { return _programs[index]; }
		}

		public IEnumerator<SmrProgram> GetEnumerator()
		{
			return _programs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// A list object of the engine, read item by item.
	/// </summary>
	internal class SmrObjectList : SymBase
	{
		private CSymBase<VObjectList> _obj;

		internal SmrObjectList(IntPtr inst) : this(new CSymBase<VObjectList>(inst)) { }
		private SmrObjectList(CSymBase<VObjectList> obj) : base(obj) { _obj = obj; }

		internal CSymBase<VObjectList> Object
		{
			get { return _obj; }
		}

		/// <summary>
		/// The items, each with its own reference.
		/// </summary>
		internal IEnumerable<IntPtr> Items()
		{
			int count = _obj._vtbl.GetCount(Instance);
			for (int i = 0; i < count; i++)
			{
				yield return _obj._vtbl.GetItem(Instance, i);
			}
		}
	}

	/// <summary>
	/// The definitions a scan uses: their build date and sequence number.
	/// </summary>
	public class SmrDefinitions : IDisposable
	{
		private enum Key
		{
			BuildDate = 0,
			SequenceNumber = 1
		}

		private readonly SmrCollection _data;

		internal SmrDefinitions(SmrCollection data)
		{
			_data = data;

			long filetime;
			BuildDate = _data.TryGet((int)Key.BuildDate, out filetime) ? DateTime.FromFileTimeUtc(filetime) : DateTime.MinValue;

			int sequence;
			SequenceNumber = _data.TryGet((int)Key.SequenceNumber, out sequence) ? sequence : 0;
		}

		public DateTime BuildDate { get; private set; }

		public int SequenceNumber { get; private set; }

		public void Dispose()
		{
			_data.Dispose();
		}
	}
}
