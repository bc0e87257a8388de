/*
 * Holds, in memory, the current user and product for a session with the server. WebServiceHandler
 * reads UserId and ProductId to fetch the local license, and UserName to fill the request's
 * Windows user name. The class has no XML mapping attributes of its own.
 */
using System;
using System.Reflection;
namespace Privolix.Framework
{
	[Obfuscation(Exclude = true)]
	public sealed class UserProductContext
	{
		private System.Version m_CurrentVersion;
		private System.DateTime m_LastCheckForUpdate;
		private System.Guid m_ProductId;
		private System.Guid m_UserId;
		private string m_UserName;
		/// <summary>
		/// Same type as UserLicense.Expires, but nothing in this class copies or links the two
		/// values.
		/// </summary>
		private System.DateTime m_Expires;
		/// <summary>
		/// Same type as UserLicense.NumberOfLaunchesRemaining; it is set independently of any
		/// license object.
		/// </summary>
		private int m_NumberOfLaunchesRemaining;
		public int NumberOfLaunchesRemaining
		{
			get
			{
				return this.m_NumberOfLaunchesRemaining;
			}
			set
			{
				this.m_NumberOfLaunchesRemaining = value;
			}
		}
		public System.DateTime Expires
		{
			get
			{
				return this.m_Expires;
			}
			set
			{
				this.m_Expires = value;
			}
		}
		public string UserName
		{
			get
			{
				return this.m_UserName;
			}
			set
			{
				this.m_UserName = value;
			}
		}
		public System.Guid UserId
		{
			get
			{
				return this.m_UserId;
			}
			set
			{
				this.m_UserId = value;
			}
		}
		public System.Guid ProductId
		{
			get
			{
				return this.m_ProductId;
			}
			set
			{
				this.m_ProductId = value;
			}
		}
		public System.Version CurrentVersion
		{
			get
			{
				return this.m_CurrentVersion;
			}
			set
			{
				this.m_CurrentVersion = value;
			}
		}
		public System.DateTime LastCheckForUpdate
		{
			get
			{
				return this.m_LastCheckForUpdate;
			}
			set
			{
				this.m_LastCheckForUpdate = value;
			}
		}
		public UserProductContext()
		{
		}

	}
}
