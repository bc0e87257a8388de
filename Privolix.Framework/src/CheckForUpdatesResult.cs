using System.Collections;
using System.Reflection;
using System.Xml.Serialization;

namespace Privolix.Framework
{
	/// <summary>
	/// Result object that represents results from the CheckForUpdates method.
	/// </summary>
	[Obfuscation(ApplyToMembers=false, Exclude=true, Feature = "renaming", StripAfterObfuscation=true)]
	[XmlRoot("CU")]
	public sealed class CheckForUpdatesResult
	{
		#region Constuctor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CheckForUpdatesResult()
		{
			// The list is created here so AddUpdateDefinition can be called on a new instance
			// without a null check.
			m_Updates = new ArrayList();
		}

		#endregion

		#region Object Properties

		/// <summary>
		/// Serialization property that gets or sets update definitions.
		/// </summary>
		[XmlElement("UP")]
		public UpdateDefinition[] Updates
		{
			get
			{
				// A fresh array is returned on each read, so changing it does not change the
				// stored definitions.
				UpdateDefinition[] updateDefs = new UpdateDefinition[m_Updates.Count];
				m_Updates.CopyTo(updateDefs);

				return updateDefs;
			}
			set
			{
				if(m_Updates == null)
					m_Updates = new ArrayList();

				// Assigning replaces all current definitions; assigning null leaves the list empty
				// rather than null.
				m_Updates.Clear();
				if(value != null)
				{
					foreach(UpdateDefinition updateDef in value)
					{
						m_Updates.Add(updateDef);
					}
				}
			}
		}

		#endregion

		#region Object Methods
		/// <summary>
		/// Method to add update defintion to the results object.
		/// </summary>
		/// <param name="update"></param>
		public void AddUpdateDefinition(UpdateDefinition update)
		{
			m_Updates.Add(update);
		}
		#endregion

		#region Private Members

		private ArrayList m_Updates = null;

		#endregion
	}
}
