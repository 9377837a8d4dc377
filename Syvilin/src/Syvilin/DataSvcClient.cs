/*
 * Declares the completion events for the asynchronous operations of a WCF ClientBase proxy for the
 * IDataSvc contract. The operations cover problems, graphs, worksheets and a solution. Each event
 * has explicit add and remove accessors that apply += and -= to its own two-letter member, so
 * those members, not automatic backing fields, hold the subscriptions. Warning 1591, about public
 * members without XML documentation, is silenced here and restored after the class.
 */
#pragma warning disable 1591

namespace Syvilin {

    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {

        /// <summary>
        /// Handlers for the worksheet-keyed problem lookup are kept in eo rather than in an
        /// automatic backing field, so any code that raises this event must read eo.
        /// </summary>
        public event System.EventHandler<getProblemsByWorksheetIDCompletedEventArgs> getProblemsByWorksheetIDCompleted {
            add { eo += value; }
            remove { eo -= value; }
        }

        public event System.EventHandler<getProblemsByGraphIDCompletedEventArgs> getProblemsByGraphIDCompleted {
            add { ep += value; }
            remove { ep -= value; }
        }

        /// <summary>
        /// The plain and mobile problem counts by user have separate events stored in eq and er, so
        /// subscribing to one does not subscribe to the other.
        /// </summary>
        public event System.EventHandler<getProblemsCountByUserIDCompletedEventArgs> getProblemsCountByUserIDCompleted {
            add { eq += value; }
            remove { eq -= value; }
        }

        public event System.EventHandler<getMobileProblemsCountByUserIDCompletedEventArgs> getMobileProblemsCountByUserIDCompleted {
            add { er += value; }
            remove { er -= value; }
        }

        /// <summary>
        /// Folder-scoped counts mirror the user-scoped ones, using es for the plain count and et
        /// for the mobile count.
        /// </summary>
        public event System.EventHandler<getProblemsCountByFolderIDCompletedEventArgs> getProblemsCountByFolderIDCompleted {
            add { es += value; }
            remove { es -= value; }
        }

        public event System.EventHandler<getMobileProblemsCountByFolderIDCompletedEventArgs> getMobileProblemsCountByFolderIDCompleted {
            add { et += value; }
            remove { et -= value; }
        }

        /// <summary>
        /// Save and delete results for problems go to eu and ev. Each add and remove pair must name
        /// the same member, or a removed handler would stay subscribed.
        /// </summary>
        public event System.EventHandler<saveProblemCompletedEventArgs> saveProblemCompleted {
            add { eu += value; }
            remove { eu -= value; }
        }

        public event System.EventHandler<deleteProblemCompletedEventArgs> deleteProblemCompleted {
            add { ev += value; }
            remove { ev -= value; }
        }

        /// <summary>
        /// Graph events follow the same pattern and use the members ew, ey, ez, fa, fb, fc and fd,
        /// one per operation.
        /// </summary>
        public event System.EventHandler<getGraphCompletedEventArgs> getGraphCompleted {
            add { ew += value; }
            remove { ew -= value; }
        }

        public event System.EventHandler<getGraphsByUserIDCompletedEventArgs> getGraphsByUserIDCompleted {
            add { ey += value; }
            remove { ey -= value; }
        }

        public event System.EventHandler<getGraphsByFolderIDCompletedEventArgs> getGraphsByFolderIDCompleted {
            add { ez += value; }
            remove { ez -= value; }
        }

        /// <summary>
        /// Count events for graphs are split by user and by folder, like the problem counts, but
        /// have no mobile variants.
        /// </summary>
        public event System.EventHandler<getGraphsCountByUserIDCompletedEventArgs> getGraphsCountByUserIDCompleted {
            add { fa += value; }
            remove { fa -= value; }
        }

        public event System.EventHandler<getGraphsCountByFolderIDCompletedEventArgs> getGraphsCountByFolderIDCompleted {
            add { fb += value; }
            remove { fb -= value; }
        }

        public event System.EventHandler<saveGraphCompletedEventArgs> saveGraphCompleted {
            add { fc += value; }
            remove { fc -= value; }
        }

        public event System.EventHandler<deleteGraphCompletedEventArgs> deleteGraphCompleted {
            add { fd += value; }
            remove { fd -= value; }
        }

        /// <summary>
        /// Worksheet events are kept in fe through fk, one member per operation, in the order the
        /// events are declared.
        /// </summary>
        public event System.EventHandler<getWorksheetCompletedEventArgs> getWorksheetCompleted {
            add { fe += value; }
            remove { fe -= value; }
        }

        public event System.EventHandler<getWorksheetsByUserIDCompletedEventArgs> getWorksheetsByUserIDCompleted {
            add { ff += value; }
            remove { ff -= value; }
        }

        public event System.EventHandler<getWorksheetsByFolderIDCompletedEventArgs> getWorksheetsByFolderIDCompleted {
            add { fg += value; }
            remove { fg -= value; }
        }

        public event System.EventHandler<getWorksheetsCountByUserIDCompletedEventArgs> getWorksheetsCountByUserIDCompleted {
            add { fh += value; }
            remove { fh -= value; }
        }

        public event System.EventHandler<getWorksheetsCountByFolderIDCompletedEventArgs> getWorksheetsCountByFolderIDCompleted {
            add { fi += value; }
            remove { fi -= value; }
        }

        public event System.EventHandler<saveWorksheetCompletedEventArgs> saveWorksheetCompleted {
            add { fj += value; }
            remove { fj -= value; }
        }

        public event System.EventHandler<deleteWorksheetCompletedEventArgs> deleteWorksheetCompleted {
            add { fk += value; }
            remove { fk -= value; }
        }

        /// <summary>
        /// The single solution lookup event is stored in fl, the last member used by these
        /// accessors.
        /// </summary>
        public event System.EventHandler<getSolutionCompletedEventArgs> getSolutionCompleted {
            add { fl += value; }
            remove { fl -= value; }
        }
    }
}

#pragma warning restore 1591
