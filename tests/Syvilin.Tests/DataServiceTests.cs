/*
 * Integration tests that run the Syvilin user, problem, solution and folder classes against a
 * locally started data service. StandInServer points HOME at a new temporary folder so the app's
 * local store lands there, starts the data server on port 5080 with its own database file, and on
 * dispose stops the server and deletes the folder. xUnit creates one StandInServer for all of
 * DataServiceTests, so those tests share one database, and each saved user gets a random email to
 * stay distinct. NoServiceTests has no fixture and checks what the hashing calls return when the
 * service call fails.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using RefDataSvc;
using Syvilin;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The stand-in server on the port of the app's DataSvcUrl resource, with a fresh database,
    /// and a fresh personal folder for the app's local store.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        readonly WebApplication app;
        /// <summary>
        /// A unique folder name per fixture, so separate runs do not share a store or a database.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "syvilin-tests-" + Guid.NewGuid().ToString("N"));

        public StandInServer()
        {
            // .NET's personal folder on Linux is $HOME/Documents, when it exists.
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            // This changes HOME for the whole test process, not just for this fixture.
            Environment.SetEnvironmentVariable("HOME", folder);
            // The port is the one named by the app's data service URL. The database file sits in
            // the new folder, so each fixture starts with an empty database.
            app = DataService.DataServer.Start(5080, Path.Combine(folder, "dataservice.db"));
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            // The recursive delete removes the database and the local store written under
            // Documents.
            Directory.Delete(folder, true);
        }
    }

    public class DataServiceTests : IClassFixture<StandInServer>
    {
        static SyvilinUser SavedUser(int adminID = 0)
        {
            // A random email keeps each user apart in the shared database. adminID links a student
            // to the user with that id.
            SyvilinUser user = new SyvilinUser { MWemail = Guid.NewGuid().ToString("N") + "@example.com", MWfirstName = "Ann", MWadminID = adminID };
            user.MWpassword = SecurityHelper.createHash("secret1");
            // save assigns MWuserID, which the sign-in test checks is nonzero.
            user.save();
            return user;
        }

        [Fact]
        public void SignInFindsTheSavedUserAndTheLocalStoreKeepsIt()
        {
            SyvilinUser user = SavedUser();

            SyvilinUser signedIn = SyvilinUser.getUserByEmailPassword(user.MWemail, "secret1");
            Assert.NotEqual(0, user.MWuserID);
            Assert.Equal(user.MWuserID, signedIn.MWuserID);
            Assert.Equal("Ann", signedIn.MWfirstName);
            // A wrong password returns a user object whose id is 0, not null.
            Assert.Equal(0, SyvilinUser.getUserByEmailPassword(user.MWemail, "wrong").MWuserID);
            // Signing in leaves the user in the local store under the temporary HOME, where
            // getLocalUser finds it.
            Assert.Equal(user.MWemail, SyvilinUser.getLocalUser(true).MWemail);
        }

        [Fact]
        public void SavedProblemIsListedAndDeletedByItsOwnID()
        {
            // The owner is a second user, so that its id and the problem's differ.
            SavedUser();
            SyvilinUser user = SavedUser();
            SyvilinProblem problem = new SyvilinProblem { MWuserID = user.MWuserID, SubjectID = Subjects.Algebra, TopicID = 3, InputText = "x+1=2" };
            problem.save();

            // Single fails unless the listing returns exactly the one problem saved for this
            // owner.
            SyvilinProblem listed = SyvilinProblem.getProblemsByUserID(user.MWuserID, 1, 10).Single();
            Assert.Equal(problem.ID, listed.ID);
            Assert.Equal("x+1=2", listed.InputText);
            Assert.Equal(Subjects.Algebra, listed.SubjectID);
            // The delete goes by the problem's own ID, and afterwards the owner's count must be 0.
            problem.delete();
            Assert.Equal(0, SyvilinProblem.getProblemsCountByUserID(user.MWuserID));
        }

        [Fact]
        public void SolutionCountCountsOnlyTheUsersSolutions()
        {
            SyvilinUser user = SavedUser(), other = SavedUser();
            new SyvilinSolution { MWuserID = user.MWuserID, Subject = "Algebra", ProblemText = "x+1=2" }.save();
            new SyvilinSolution { MWuserID = user.MWuserID, Subject = "Algebra", ProblemText = "x+2=3" }.save();
            new SyvilinSolution { MWuserID = other.MWuserID, Subject = "Algebra", ProblemText = "x+3=4" }.save();

            // Two of the three solutions belong to user; the one owned by other must not be
            // counted.
            Assert.Equal(2, SyvilinSolution.getSolutionsCountByUserID(user.MWuserID));
        }

        [Fact]
        public void StudentGetsTheFoldersOfTheirTeacher()
        {
            SyvilinUser teacher = SavedUser();
            // The student's adminID is the teacher's id, and that link is how the teacher's
            // folders reach the student.
            SyvilinUser student = SavedUser(adminID: teacher.MWuserID);
            new SyvilinFolder { MWuserID = teacher.MWuserID, Name = "Week 1", Type = FolderTypes.Problem }.save();

            Assert.Equal("Week 1", SyvilinFolder.getAllFoldersByStudentID(student.MWuserID, FolderTypes.Problem).Single().Name);
        }
    }

    /// <summary>No server on the app's port: the service call fails.</summary>
    public class NoServiceTests
    {
        [Fact]
        public void NoHashAndNoMatchWithoutTheService()
        {
            // With no service, even two identical values do not count as a match.
            string storedHash = "5E884898DA28047151D0E56F8DC6292773603D0D6AABBDD62A11EF721D1542D8";
            // Without the service, createHash returns null rather than throwing.
            Assert.Null(SecurityHelper.createHash("secret1"));
            Assert.False(SecurityHelper.isMatchingHash(storedHash, storedHash));
        }
    }
}
