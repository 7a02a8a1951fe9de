/*
 * Links one user to one account through the Account_DSN and User_DSN columns, as a row with no
 * column of its own for DSN.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.Base;

namespace com.belterel.models
{
	public class AccountDeputies : BaseModel
    {
		/// <summary>
		/// DSN is overridden only to hide it. It is NotMapped and hidden from designers, editor
		/// completion and the debugger, while get and set still pass straight through to the base
		/// value.
		/// </summary>
		[NotMapped]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public override Guid DSN
		{
			get
			{
				return base.DSN;
			}
			set
			{
				base.DSN = value;
			}
		}

		[DataMember]
		[Column("Account_DSN")]
		public Guid AccountDsn { get; set; }
		[DataMember]
		[Column("User_DSN")]
		public Guid UserDsn { get; set; }		
	}
}
