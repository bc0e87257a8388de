using System;
using System.Reflection;

namespace Privolix.Framework.Updates
{
	/// <summary>
	/// Abstract class that defines methods to implement product updating capabilities
	/// within the client application.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class PrivolixProductUpdater
	{
		/// <summary>
		/// Event that allows a product to report status while the updater is running.
		/// </summary>
		public event EventHandler<PrivolixProductUpdaterReportStatusEventArgs> ReportStatus;

		/// <summary>
		/// Method that performs the update.
		/// If the update task fails, UndoUpdate will be called as part to undo some of the changes the firs failed run.
		/// </summary>
		/// <param name="installationFolder"></param>
		public abstract void PerformUpdate(string installationFolder);

		/// <summary>
		/// Method that verifies if the update was successfull.
		/// This is called only after PerformUpdate has been called.
		/// </summary>
		/// <param name="installationFolder"></param>
		public abstract bool VerifyUpdate(string installationFolder);

		/// <summary>
		/// Method that ensures that the product is registered correctly. 
		/// This task can be used to run registry updates required for the product to function correctly
		/// </summary>
		/// <param name="installationFolder"></param>
		public abstract void EnsureRegistration(string installationFolder);

		/// <summary>
		/// Method that returns the files that need to be backed up before updating a product
		/// Only only the files that are defined in the return array are backed up for downgrading purpose.
		/// </summary>
		/// <param name="installationFolder"></param>
		/// <returns></returns>
		public abstract string[] FilesToBackup(string installationFolder);

		/// <summary>
		/// Method that is called when a product needs to be downgraded or rolled back.
		/// </summary>
		/// <param name="installationFolder"></param>
		public abstract void UndoUpdate(string installationFolder);
	}
}
