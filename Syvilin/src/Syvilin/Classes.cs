/*
 * Defines local subclasses of four service data types that start with every field set to a
 * DataHelper null marker and move records to and from a remote data service. Each service method
 * follows the same sequence: check DataSvcHelper.IsConnected, create a fresh DataSvcClient, attach
 * a completion handler, start the Async call, pass a local completed flag by ref to
 * DataSvcHelper.WaitForCompletion, then detach the handler. The handler closes the client, turns
 * service objects into local ones with the static populate overload, and sends errors to
 * Globals.logException. Outgoing calls use the instance populate overload to build a base-type
 * object from the current fields. When not connected, nothing is sent and the caller gets a
 * default value: a new object, an empty collection, or zero.
 */
using System;
using System.Collections.ObjectModel;
using Mono.Data.Sqlite;
using RefDataSvc;

namespace Syvilin
{
	/// <summary>
	/// Folder record whose load methods return local SyvilinFolder instances built by the static
	/// populate, never the service objects themselves.
	/// </summary>
	public class SyvilinFolder : RefDataSvc.SyvilinFolder
	{
		/// <summary>
		/// Shared starting value for FolderID; nothing in this class assigns it again, so each
		/// constructed folder begins with FolderID -1 until populate or a caller overwrites it.
		/// </summary>
		static short folderid = -1;

		/// <summary>
		/// Sets each field to its DataHelper null marker and Type to NotSet; getFolder returns
		/// exactly such an object when offline or when the call fails, and the static populate
		/// starts from it before copying.
		/// </summary>
		public SyvilinFolder ()
		{
			ID = DataHelper.Int32Null;
			TimeStamp = DataHelper.DateTimeNull;
			MWuserID = DataHelper.Int32Null;
			FolderID = folderid;
			Name = DataHelper.StringNull;
			Type = FolderTypes.NotSet;
		}

		/// <summary>
		/// Sends the current fields through saveFolder and, on success, copies back only the ID of
		/// the returned record; every other field keeps its local value. On error the ID is
		/// unchanged and the exception is logged, not thrown. Offline, the method does nothing.
		/// </summary>
		public void save ()
		{
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				// The client is closed before the result is read, and completed is set last.
				// Volatile.Write gives that store release semantics, so the ID assigned just above
				// is visible to any thread that sees completed as true.
				EventHandler<saveFolderCompletedEventArgs> handler = delegate (object sender, saveFolderCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						SyvilinFolder objFolder = populate (e.Result);
						ID = objFolder.ID;
					} else {
						Globals.logException ("saveFolder", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				// The handler is attached before the Async call so an early completion is not
				// missed, and detached only after waiting so the same client is not left holding
				// this closure.
				svc.saveFolderCompleted += handler;
				svc.saveFolderAsync (populate ());
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.saveFolderCompleted -= handler;
			}
		}

		/// <summary>
		/// Asks the service to delete the folder whose key is this object's ID. The handler only
		/// closes the client and sets completed; it reads neither a result nor e.Error, and this
		/// object's fields stay as they are.
		/// </summary>
		public void delete ()
		{
			if (DataSvcHelper.IsConnected()) {
				DataSvcClient svc = DataSvcHelper.CreateClient();
				Boolean completed = false;
				EventHandler<deleteFolderCompletedEventArgs> handler = delegate(object sender, deleteFolderCompletedEventArgs e)
				{
					completed = true;
					DataSvcHelper.CloseClient(svc);
				};
				svc.deleteFolderCompleted += handler;
				svc.deleteFolderAsync(this.ID);
				DataSvcHelper.WaitForCompletion(svc, ref completed);
				svc.deleteFolderCompleted -= handler;
			}
		}

		/// <summary>
		/// Same sequence as delete() but sends the argument as the key, so a folder can be removed
		/// without loading it first; this instance's fields play no part.
		/// </summary>
		public void delete (int plngID)
		{
			if (DataSvcHelper.IsConnected()) {
				DataSvcClient svc = DataSvcHelper.CreateClient();
				Boolean completed = false;
				EventHandler<deleteFolderCompletedEventArgs> handler = delegate(object sender, deleteFolderCompletedEventArgs e)
				{
					completed = true;
					DataSvcHelper.CloseClient(svc);
				};
				svc.deleteFolderCompleted += handler;
				svc.deleteFolderAsync(plngID);
				DataSvcHelper.WaitForCompletion(svc, ref completed);
				svc.deleteFolderCompleted -= handler;
			}
		}

		/// <summary>
		/// Starts from a freshly constructed folder so a non-null object is returned even offline
		/// or on error. Example: offline, getFolder(5) returns a folder with ID equal to
		/// DataHelper.Int32Null and FolderID -1.
		/// </summary>
		public static SyvilinFolder getFolder (int plngID)
		{
			SyvilinFolder objFolder = new SyvilinFolder ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<getFolderCompletedEventArgs> handler = delegate (object sender, getFolderCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						// Reassigning the captured local makes the method return the converted
						// object instead of the default created above, provided the handler has
						// run before WaitForCompletion returns.
						objFolder = populate (e.Result);
					} else {
						Globals.logException ("getFolder", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getFolderCompleted += handler;
				svc.getFolderAsync (plngID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getFolderCompleted -= handler;
			}
			return objFolder;
		}

		/// <summary>
		/// Collects each folder returned for the user and type into a new collection, converting
		/// them one by one with populate in the order the service returns them. Because e.Error is
		/// checked before the loop, a failed call leaves the collection empty but non-null.
		/// </summary>
		public static Collection<SyvilinFolder> getAllFoldersByUserID (int plngMWuserID, FolderTypes penuType)
		{
			Collection<SyvilinFolder> objFolders = new Collection<SyvilinFolder> ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<getAllFoldersByUserIDCompletedEventArgs> handler = delegate (object sender, getAllFoldersByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (RefDataSvc.SyvilinFolder f in e.Result) {
							objFolders.Add (populate (f));
						}
					} else {
						Globals.logException ("getAllFoldersByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getAllFoldersByUserIDCompleted += handler;
				svc.getAllFoldersByUserIDAsync (plngMWuserID, penuType);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getAllFoldersByUserIDCompleted -= handler;
			}
			return objFolders;
		}
		/// <summary>
		/// Same flow as getAllFoldersByUserID; only the service operation and the key sent differ.
		/// </summary>
		public static Collection<SyvilinFolder> getAllFoldersByStudentID(int plngStudentID, FolderTypes penuType)
		{
			Collection<SyvilinFolder> objFolders = new Collection<SyvilinFolder>();
			if (DataSvcHelper.IsConnected()) {
				DataSvcClient svc = DataSvcHelper.CreateClient();
				bool completed = false;
				EventHandler<getAllFoldersByStudentIDCompletedEventArgs> handler = delegate (object sender, getAllFoldersByStudentIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient(svc);
					if (e.Error == null) {
						foreach (RefDataSvc.SyvilinFolder f in e.Result) {
							objFolders.Add(populate(f));
						}
					} else {
						Globals.logException("getAllFoldersByStudentID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getAllFoldersByStudentIDCompleted += handler;
				svc.getAllFoldersByStudentIDAsync(plngStudentID, penuType);
				DataSvcHelper.WaitForCompletion(svc, ref completed);
				svc.getAllFoldersByStudentIDCompleted -= handler;
			}
			return objFolders;
		}
		
		/// <summary>
		/// Calls a different service operation from getAllFoldersByUserID with the same argument
		/// types; which folders each returns is decided by the service, not by this code.
		/// </summary>
		public static Collection<SyvilinFolder> getFoldersByUserID (int plngMWuserID, FolderTypes penuType)
		{
			Collection<SyvilinFolder> objFolders = new Collection<SyvilinFolder> ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<getFoldersByUserIDCompletedEventArgs> handler = delegate (object sender, getFoldersByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (RefDataSvc.SyvilinFolder f in e.Result) {
							objFolders.Add (populate (f));
						}
					} else {
						Globals.logException ("getFoldersByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getFoldersByUserIDCompleted += handler;
				svc.getFoldersByUserIDAsync (plngMWuserID, penuType);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getFoldersByUserIDCompleted -= handler;
			}
			return objFolders;
		}

		/// <summary>
		/// Sends the folder ID and type exactly as given and converts each returned record; the
		/// static folderid default has no part in the request.
		/// </summary>
		public static Collection<SyvilinFolder> getFoldersByFolderID (int plngFolderID, FolderTypes penuType)
		{
			Collection<SyvilinFolder> objFolders = new Collection<SyvilinFolder> ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<getFoldersByFolderIDCompletedEventArgs> handler = delegate (object sender, getFoldersByFolderIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (RefDataSvc.SyvilinFolder f in e.Result) {
							objFolders.Add (populate (f));
						}
					} else {
						Globals.logException ("getFoldersByFolderID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getFoldersByFolderIDCompleted += handler;
				svc.getFoldersByFolderIDAsync (plngFolderID, penuType);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getFoldersByFolderIDCompleted -= handler;
			}
			return objFolders;
		}

		/// <summary>
		/// Takes only a student ID, with no FolderTypes argument, so each returned folder's Type is
		/// whatever the service supplies and populate copies.
		/// </summary>
		public static Collection<SyvilinFolder> getClassesByStudentID (int plngStudentID)
		{
			Collection<SyvilinFolder> objFolders = new Collection<SyvilinFolder> ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<getClassesByStudentIDCompletedEventArgs> handler = delegate (object sender, getClassesByStudentIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (RefDataSvc.SyvilinFolder f in e.Result) {
							objFolders.Add (populate (f));
						}
					} else {
						Globals.logException ("getClassesByStudentID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getClassesByStudentIDCompleted += handler;
				svc.getClassesByStudentIDAsync (plngStudentID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getClassesByStudentIDCompleted -= handler;
			}
			return objFolders;
		}
		
		/// <summary>
		/// Builds a local folder from a service record by starting from the constructor's null
		/// markers and copying all six fields over them, so the FolderID of -1 is replaced by the
		/// service value.
		/// </summary>
		static SyvilinFolder populate (RefDataSvc.SyvilinFolder pobjFolder)
		{
			SyvilinFolder objFolder = new SyvilinFolder ();
			objFolder.ID = pobjFolder.ID;
            objFolder.TimeStamp = pobjFolder.TimeStamp;
            objFolder.MWuserID = pobjFolder.MWuserID;
            objFolder.FolderID = pobjFolder.FolderID;
            objFolder.Name = pobjFolder.Name;
            objFolder.Type = pobjFolder.Type;
			return objFolder;
		}
		
		/// <summary>
		/// Builds the base-type object that save sends, copying the same six fields, so the service
		/// call receives a RefDataSvc.SyvilinFolder rather than this subclass.
		/// </summary>
		RefDataSvc.SyvilinFolder populate ()
		{
			RefDataSvc.SyvilinFolder objFolder = new RefDataSvc.SyvilinFolder ();
			objFolder.ID = this.ID;
            objFolder.TimeStamp = this.TimeStamp;
            objFolder.MWuserID = this.MWuserID;
            objFolder.FolderID = this.FolderID;
            objFolder.Name = this.Name;
            objFolder.Type = this.Type;
			return objFolder;
		}
	}

	/// <summary>
	/// Order record that can only be saved: it has no load methods and no ID field of its own.
	/// </summary>
	public class SyvilinOrder : RefDataSvc.SyvilinOrder
	{
		/// <summary>
		/// OrderAmount starts as DataHelper.DecimalNull and OrderDate as DateTimeNull, so an
		/// unfilled order is sent with those markers, not zero or a default date.
		/// </summary>
		public SyvilinOrder ()
		{
			this.OrderNumber = DataHelper.StringNull;
			this.MWemail = DataHelper.StringNull;
			this.OrderDate = DataHelper.DateTimeNull;
			this.OrderAmount = DataHelper.DecimalNull;
			this.OrderDetail = DataHelper.StringNull;
		}
		/// <summary>
		/// The handler uses plain AsyncCompletedEventArgs, so no result is read back and no field
		/// of this order changes after the call; e.Error is not inspected.
		/// </summary>
		public void save ()
		{
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				bool completed = false;
				EventHandler<System.ComponentModel.AsyncCompletedEventArgs> handler = delegate (object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
					completed = true;
					DataSvcHelper.CloseClient (svc);
				};
				svc.saveOrderCompleted += handler;
				svc.saveOrderAsync (populate ());
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.saveOrderCompleted -= handler;
			}
		}
		/// <summary>
		/// Copies the five order fields into a base-type object for saveOrderAsync.
		/// </summary>
		RefDataSvc.SyvilinOrder populate ()
		{
			RefDataSvc.SyvilinOrder objOrder = new RefDataSvc.SyvilinOrder ();
			objOrder.OrderNumber = this.OrderNumber;
			objOrder.MWemail = this.MWemail;
			objOrder.OrderDate = this.OrderDate;
			objOrder.OrderAmount = this.OrderAmount;
			objOrder.OrderDetail = this.OrderDetail;
			return objOrder;
		}
	}

	/// <summary>
	/// Problem record that can come from the data service or, through the SqliteCommand overload of
	/// populate, from a local SQLite row.
	/// </summary>
	public class SyvilinProblem : RefDataSvc.SyvilinProblem
	{
		/// <summary>
		/// Private key filled only by populate(SqliteCommand); neither service conversion copies
		/// it, so its value is neither sent by save nor set by any service load.
		/// </summary>
		int LocalID { get; set; }
		
		/// <summary>
		/// SubjectID starts as Subjects.NotSet rather than a DataHelper marker, because it is an
		/// enum, not an integer field.
		/// </summary>
		public SyvilinProblem ()
		{
			ID = DataHelper.Int32Null;
			LocalID = DataHelper.Int32Null;
			TimeStamp = DataHelper.DateTimeNull;
			MWuserID = DataHelper.Int32Null;
			FolderID = DataHelper.Int32Null;
			WorksheetID = DataHelper.Int32Null;
			GraphID = DataHelper.Int32Null;
			SubjectID = Subjects.NotSet;
			TopicID = DataHelper.Int32Null;
			TopicText = DataHelper.StringNull;
			InputText = DataHelper.StringNull;
			LatexText = DataHelper.StringNull;
			Color = DataHelper.StringNull;
		}
		
		/// <summary>
		/// Sends the twelve service fields and, on success, copies back only the returned ID;
		/// LocalID and all other fields are left as they were. Errors are logged, not thrown.
		/// </summary>
		public void save ()
		{

		    if (DataSvcHelper.IsConnected ())
		    {
		        var svc = DataSvcHelper.CreateClient ();
		        var completed = false;
		        EventHandler<saveProblemCompletedEventArgs> handler = delegate(object sender, saveProblemCompletedEventArgs e)
		        {
		            DataSvcHelper.CloseClient (svc);
		            if (e.Error == null)
		            {
		                var objProblem = populate (e.Result);
		                ID = objProblem.ID;
		            }
		            else
		            {
		                Globals.logException ("saveProblem", e.Error);
		            }
		            System.Threading.Volatile.Write(ref completed, true);
		        };
		        svc.saveProblemCompleted += handler;

		        svc.saveProblemAsync(populate());
		        DataSvcHelper.WaitForCompletion (svc, ref completed);
		        svc.saveProblemCompleted -= handler;
            }
		}

		/// <summary>
		/// Deletes by this object's ID. As with the folder delete, the handler neither reads a
		/// result nor checks e.Error.
		/// </summary>
		public void delete ()
		{
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<deleteProblemCompletedEventArgs> handler = delegate(object sender, deleteProblemCompletedEventArgs e) {
					completed = true;
					DataSvcHelper.CloseClient (svc);
				};
				svc.deleteProblemCompleted += handler;
				svc.deleteProblemAsync (this.ID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.deleteProblemCompleted -= handler;
			}
		}

		/// <summary>
		/// Returns a default problem when offline or on error, otherwise the converted service
		/// record; LocalID is always the Int32Null marker here since the service conversion does
		/// not set it.
		/// </summary>
		public static SyvilinProblem getProblem (int plngID)
		{
			var objProblem = new SyvilinProblem ();
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<getProblemCompletedEventArgs> handler = delegate(object sender, getProblemCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						objProblem = populate (e.Result);
					} else {
						Globals.logException ("getProblem", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getProblemCompleted += handler;
				svc.getProblemAsync (plngID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getProblemCompleted -= handler;
			}
			return objProblem;
		}

		/// <summary>
		/// The start and end row arguments go to getMobileProblemsByUserIDAsync unchanged; how they
		/// bound the result is decided by the service. A failed call yields an empty collection.
		/// </summary>
		public static Collection<SyvilinProblem> getProblemsByUserID (int plngMWuserID, int plngStartRow, int plngEndRow)
		{
			var problems = new Collection<SyvilinProblem> ();
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<getMobileProblemsByUserIDCompletedEventArgs> handler =
					delegate(object sender, getMobileProblemsByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (var p in e.Result) {
							problems.Add (populate (p));
						}
					} else {
						Globals.logException ("getProblemsByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileProblemsByUserIDCompleted += handler;
				svc.getMobileProblemsByUserIDAsync (plngMWuserID, plngStartRow, plngEndRow);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileProblemsByUserIDCompleted -= handler;
			}
			return problems;
		}

		/// <summary>
		/// Same flow as getProblemsByUserID, keyed by folder ID instead of user ID.
		/// </summary>
		public static Collection<SyvilinProblem> getProblemsByFolderID (int plngFolderID, int plngStartRow, int plngEndRow)
		{
			var problems = new Collection<SyvilinProblem> ();
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> handler =
					delegate(object sender, getMobileProblemsByFolderIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						foreach (var p in e.Result) {
							problems.Add (populate (p));
						}
					} else {
						Globals.logException ("getProblemsByFolderID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileProblemsByFolderIDCompleted += handler;
				svc.getMobileProblemsByFolderIDAsync (plngFolderID, plngStartRow, plngEndRow);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileProblemsByFolderIDCompleted -= handler;
			}
			return problems;
		}

		/// <summary>
		/// Returns 0 both when offline and when the call fails, so a zero result does not by itself
		/// show that the user has no problems.
		/// </summary>
		public static int getProblemsCountByUserID (int plngMWuserID)
		{
			var count = 0;
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<getMobileProblemsCountByUserIDCompletedEventArgs> handler =
					delegate(object sender, getMobileProblemsCountByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						count = e.Result;
					} else {
						Globals.logException ("getProblemsCountByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileProblemsCountByUserIDCompleted += handler;
				svc.getMobileProblemsCountByUserIDAsync (plngMWuserID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileProblemsCountByUserIDCompleted -= handler;
			}
			return count;
		}

		/// <summary>
		/// Same flow as getProblemsCountByUserID, keyed by folder ID; errors and the offline case
		/// also produce 0.
		/// </summary>
		public static int getProblemsCountByFolderID (int plngFolderID)
		{
			var count = 0;
			if (DataSvcHelper.IsConnected ()) {
				var svc = DataSvcHelper.CreateClient ();
				var completed = false;
				EventHandler<getMobileProblemsCountByFolderIDCompletedEventArgs> handler =
					delegate(object sender, getMobileProblemsCountByFolderIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						count = e.Result;
					} else {
						Globals.logException ("getProblemsCountByFolderID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileProblemsCountByFolderIDCompleted += handler;
				svc.getMobileProblemsCountByFolderIDAsync (plngFolderID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileProblemsCountByFolderIDCompleted -= handler;
			}
			return count;
		}

		/// <summary>
		/// Starts from the constructor's markers and copies the twelve service fields; LocalID is
		/// not among them and keeps Int32Null.
		/// </summary>
		static SyvilinProblem populate (RefDataSvc.SyvilinProblem pobjProblem)
		{
			var objProblem = new SyvilinProblem ();
			objProblem.ID = pobjProblem.ID;
			objProblem.TimeStamp = pobjProblem.TimeStamp;
			objProblem.MWuserID = pobjProblem.MWuserID;
			objProblem.FolderID = pobjProblem.FolderID;
			objProblem.WorksheetID = pobjProblem.WorksheetID;
			objProblem.GraphID = pobjProblem.GraphID;
			objProblem.SubjectID = pobjProblem.SubjectID;
			objProblem.TopicID = pobjProblem.TopicID;
			objProblem.TopicText = pobjProblem.TopicText;
			objProblem.InputText = pobjProblem.InputText;
			objProblem.LatexText = pobjProblem.LatexText;
			objProblem.Color = pobjProblem.Color;
			return objProblem;
		}
		
		/// <summary>
		/// Builds the base-type object sent by save from the same twelve fields, leaving LocalID
		/// behind.
		/// </summary>
		RefDataSvc.SyvilinProblem populate ()
		{
			RefDataSvc.SyvilinProblem objProblem = new RefDataSvc.SyvilinProblem ();
			objProblem.ID = this.ID;
			objProblem.TimeStamp = this.TimeStamp;
			objProblem.MWuserID = this.MWuserID;
			objProblem.FolderID = this.FolderID;
			objProblem.WorksheetID = this.WorksheetID;
			objProblem.GraphID = this.GraphID;
			objProblem.SubjectID = this.SubjectID;
			objProblem.TopicID = this.TopicID;
			objProblem.TopicText = this.TopicText;
			objProblem.InputText = this.InputText;
			objProblem.LatexText = this.LatexText;
			objProblem.Color = this.Color;
			return objProblem;
		}

		/// <summary>
		/// Fills a problem from the first row that the given command returns. The caller must
		/// supply a command whose text and parameters are already set; this method executes it and
		/// closes the reader.
		/// </summary>
		static SyvilinProblem populate (SqliteCommand cmd)
		{
			var objProblem = new SyvilinProblem ();
			// Only one Read call is made, so any rows after the first are ignored.
			var dr = cmd.ExecuteReader ();
			if (dr.Read ()) {
				// Columns are matched by name, so their order does not matter; unlisted columns
				// are skipped, and NULL columns keep the constructor's markers.
				for (var i = 0; i < dr.FieldCount; i++) {
					switch (dr.GetName (i)) {
					case "LocalID":
						if (dr [i] != DBNull.Value) {
							// The unboxing cast requires the value to be exactly Int64, as SQLite
							// integers are returned; Convert.ToInt32 then throws OverflowException
							// for values outside the Int32 range, for example 3000000000.
							objProblem.LocalID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "ID":
						if (dr [i] != DBNull.Value) {
							objProblem.ID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "TimeStamp":
						if (dr [i] != DBNull.Value) {
							// TimeStamp is stored as text and parsed by Convert.ToDateTime with
							// the current culture's formats; a non-string value would make the
							// cast throw.
							objProblem.TimeStamp = Convert.ToDateTime ((string)dr [i]);
						}
						break;
					case "MWuserID":
						if (dr [i] != DBNull.Value) {
							objProblem.MWuserID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "FolderID":
						if (dr [i] != DBNull.Value) {
							objProblem.FolderID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "WorksheetID":
						if (dr [i] != DBNull.Value) {
							objProblem.WorksheetID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "GraphID":
						if (dr [i] != DBNull.Value) {
							objProblem.GraphID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "SubjectID":
						if (dr [i] != DBNull.Value) {
							// The Int64 is narrowed with a plain int cast, which in the default
							// unchecked context wraps instead of throwing, and then cast to
							// Subjects; a number with no named member still becomes that enum
							// value.
							objProblem.SubjectID = (Subjects)(int)(Int64)dr [i];
						}
						break;
					case "TopicID":
						if (dr [i] != DBNull.Value) {
							objProblem.TopicID = Convert.ToInt32 ((Int64)dr [i]);
						}
						break;
					case "TopicText":
						if (dr [i] != DBNull.Value) {
							// Text columns are taken through ToString, so any stored type, not
							// only text, is accepted here.
							objProblem.TopicText = dr [i].ToString ();
						}
						break;
					case "InputText":
						if (dr [i] != DBNull.Value) {
							objProblem.InputText = dr [i].ToString ();
						}
						break;
					case "LatexText":
						if (dr [i] != DBNull.Value) {
							objProblem.LatexText = dr [i].ToString ();
						}
						break;
					case "Color":
						if (dr [i] != DBNull.Value) {
							objProblem.Color = dr [i].ToString ();
						}
						break;
					}
				}
			}
			// The reader is closed whether or not a row was read; with no row the method returns a
			// problem holding only null markers.
			dr.Close ();
			return objProblem;
		}
	}

	/// <summary>
	/// Solution record loaded and saved through the data service; fifteen fields move in each
	/// direction.
	/// </summary>
	public class SyvilinSolution : RefDataSvc.SyvilinSolution
	{
		/// <summary>
		/// Error and StepByStep start as DataHelper.BooleanNull and Rating as Int16Null, so these
		/// fields also begin as markers rather than false or 0.
		/// </summary>
		public SyvilinSolution ()
		{
			this.ID = DataHelper.Int32Null;
			this.TimeStamp = DataHelper.DateTimeNull;
			this.MWuserID = DataHelper.Int32Null;
			this.Subject = DataHelper.StringNull;
			this.TopicID = DataHelper.Int32Null;
			this.TopicText = DataHelper.StringNull;
			this.ProblemText = DataHelper.StringNull;
			this.LatexText = DataHelper.StringNull;
			this.Device = DataHelper.StringNull;
			this.Culture = DataHelper.StringNull;
			this.Error = DataHelper.BooleanNull;
			this.Rating = DataHelper.Int16Null;
			this.Comments = DataHelper.StringNull;
			this.StepByStep = DataHelper.BooleanNull;
			this.AnonUserID = DataHelper.StringNull;
		}
		/// <summary>
		/// Sends all fifteen fields and, on success, takes only the returned ID. The assignment is
		/// written as this.ID to address the record's field from inside the handler; failures are
		/// logged and leave ID unchanged.
		/// </summary>
		public void save()
		{

			if (DataSvcHelper.IsConnected())
			{
				DataSvcClient svc = DataSvcHelper.CreateClient();
				Boolean completed = false;
				EventHandler<saveSolutionCompletedEventArgs> handler = delegate(object sender, saveSolutionCompletedEventArgs e)
				{
					DataSvcHelper.CloseClient(svc);
					if (e.Error == null)
					{
						SyvilinSolution objSolution = populate(e.Result);
						this.ID = objSolution.ID;
					}
					else
					{
						Globals.logException("saveSolution", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.saveSolutionCompleted += handler;
				svc.saveSolutionAsync(populate());
				DataSvcHelper.WaitForCompletion(svc, ref completed);
				svc.saveSolutionCompleted -= handler;
			}
		}
		/// <summary>
		/// Returns a default solution when offline or on error, otherwise the record converted by
		/// populate.
		/// </summary>
		public static SyvilinSolution getSolution (int plngID)
		{
			SyvilinSolution objSolution = new SyvilinSolution ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				Boolean completed = false;
				EventHandler<getSolutionCompletedEventArgs> handler = delegate(object sender, getSolutionCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						objSolution = populate (e.Result);
					} else {
						Globals.logException ("getSolution", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getSolutionCompleted += handler;
				svc.getSolutionAsync (plngID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getSolutionCompleted -= handler;
			}
			return objSolution;
		}

		/// <summary>
		/// Passes the row bounds to getMobileSolutionsByUserIDAsync unchanged and converts each
		/// returned solution in order; a failed call leaves the collection empty.
		/// </summary>
		public static Collection<SyvilinSolution> getSolutionsByUserID (int plngMWuserID, int plngStartRow, int plngEndRow)
		{
			Collection<SyvilinSolution> objSolutions = new Collection<SyvilinSolution> ();
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				Boolean completed = false;
				EventHandler<getMobileSolutionsByUserIDCompletedEventArgs> handler = delegate(object sender, getMobileSolutionsByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
					foreach (RefDataSvc.SyvilinSolution s in e.Result) {
							objSolutions.Add (populate (s));
						}
					} else {
						Globals.logException ("getSolutionsByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileSolutionsByUserIDCompleted += handler;
				svc.getMobileSolutionsByUserIDAsync (plngMWuserID, plngStartRow, plngEndRow);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileSolutionsByUserIDCompleted -= handler;
			}
			return objSolutions;
		}
		/// <summary>
		/// As with the problem counts, 0 is returned both offline and on error, not only for a user
		/// with no solutions.
		/// </summary>
		public static int getSolutionsCountByUserID (int plngMWuserID)
		{
			int intCount = 0;
			if (DataSvcHelper.IsConnected ()) {
				DataSvcClient svc = DataSvcHelper.CreateClient ();
				Boolean completed = false;
				EventHandler<getMobileSolutionsCountByUserIDCompletedEventArgs> handler = delegate(object sender, getMobileSolutionsCountByUserIDCompletedEventArgs e) {
					DataSvcHelper.CloseClient (svc);
					if (e.Error == null) {
						intCount = e.Result;
					} else {
						Globals.logException ("getSolutionsCountByUserID", e.Error);
					}
					System.Threading.Volatile.Write(ref completed, true);
				};
				svc.getMobileSolutionsCountByUserIDCompleted += handler;
				svc.getMobileSolutionsCountByUserIDAsync (plngMWuserID);
				DataSvcHelper.WaitForCompletion (svc, ref completed);
				svc.getMobileSolutionsCountByUserIDCompleted -= handler;
			}
			return intCount;
		}
		/// <summary>
		/// Starts from the constructor's markers and copies all fifteen service fields, so none of
		/// the markers survive a successful load.
		/// </summary>
		static SyvilinSolution populate (RefDataSvc.SyvilinSolution pobjSolution)
		{
			SyvilinSolution objSolution = new SyvilinSolution ();
			objSolution.ID = pobjSolution.ID;
			objSolution.TimeStamp = pobjSolution.TimeStamp;
			objSolution.MWuserID = pobjSolution.MWuserID;
			objSolution.Subject = pobjSolution.Subject;
			objSolution.TopicID = pobjSolution.TopicID;
			objSolution.TopicText = pobjSolution.TopicText;
			objSolution.ProblemText = pobjSolution.ProblemText;
			objSolution.LatexText = pobjSolution.LatexText;
			objSolution.Device = pobjSolution.Device;
			objSolution.Culture = pobjSolution.Culture;
			objSolution.Error = pobjSolution.Error;
			objSolution.Rating = pobjSolution.Rating;
			objSolution.Comments = pobjSolution.Comments;
			objSolution.StepByStep = pobjSolution.StepByStep;
			objSolution.AnonUserID = pobjSolution.AnonUserID;
			return objSolution;
		}
		
		/// <summary>
		/// Builds the base-type object sent by save from the same fifteen fields.
		/// </summary>
		RefDataSvc.SyvilinSolution populate ()
		{
			RefDataSvc.SyvilinSolution objSolution = new RefDataSvc.SyvilinSolution ();
			objSolution.ID = this.ID;
			objSolution.TimeStamp = this.TimeStamp;
			objSolution.MWuserID = this.MWuserID;
			objSolution.Subject = this.Subject;
			objSolution.TopicID = this.TopicID;
			objSolution.TopicText = this.TopicText;
			objSolution.ProblemText = this.ProblemText;
			objSolution.LatexText = this.LatexText;
			objSolution.Device = this.Device;
			objSolution.Culture = this.Culture;
			objSolution.Error = this.Error;
			objSolution.Rating = this.Rating;
			objSolution.Comments = this.Comments;
			objSolution.StepByStep = this.StepByStep;
			objSolution.AnonUserID = this.AnonUserID;
			return objSolution;
		}
		
	}

}
