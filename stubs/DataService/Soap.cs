// Stand-in for the apps' web service: the DataSvc SOAP 1.1 operations the Syvilin app calls
// (BasicHttpBinding, document/literal wrapped). The reply wrapper and result element take the
// namespace of the call; records are written with DataContractSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace DataService
{
    public static class Soap
    {
        const string EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly object Void = new object();

        public static void Map(WebApplication app, Store store, Accounts accounts)
        {
            app.MapPost("/DataSvc.svc", async context =>
            {
                string request = await new StreamReader(context.Request.Body).ReadToEndAsync();
                XElement call = XDocument.Parse(request).Root.Element(XName.Get("Body", EnvelopeNamespace)).Elements().First();
                context.Response.ContentType = "text/xml; charset=utf-8";
                string reply;
                try
                {
                    reply = Reply(call.Name, Call(store, accounts, call.Name.LocalName, new Args(call.Elements().ToArray())));
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    reply = Fault(ex is KeyNotFoundException ? "Unknown operation " + call.Name.LocalName : ex.Message);
                }
                await context.Response.WriteAsync(reply);
            });
        }

        static object Call(Store store, Accounts accounts, string operation, Args a)
        {
            switch (operation)
            {
                case "getUserByID": return accounts.ByID(a.Int(0));
                case "getUserByEmail": return accounts.ByEmail(a.String(0));
                case "getUserByEmailPassword": return accounts.SignIn(a.String(0), a.String(1)).Item1;
                case "getUserByFBID": return accounts.ByFBID(a.Long(0));
                case "saveUser": return accounts.Save(a.Record<SyvilinUser>(0), false);
                case "deleteUser": store.DeleteUser(a.Int(0)); return true;
                case "refreshSubscription": return accounts.ByID(a.Int(0));
                case "cancelSubscription": accounts.CancelSubscription(a.Int(0)); return Void;
                case "register": accounts.Register(a.Int(0)); return Void;
                case "createHash": return store.CreateHash(a.String(0));
                case "forgotPassword": return accounts.ForgotPassword(a.String(0)) ? "Success" : "Not Found";

                case "getFolder": return store.Query<SyvilinFolder>("SyvilinFolders", "ID = @id", ("@id", a.Int(0))).FirstOrDefault() ?? new SyvilinFolder();
                case "saveFolder": return store.Save("SyvilinFolders", "ID", a.Record<SyvilinFolder>(0));
                case "deleteFolder": store.Execute("DELETE FROM SyvilinFolders WHERE ID = @id", ("@id", a.Int(0))); return true;
                case "getAllFoldersByUserID": return Folders(store, "MWuserID = @id AND Type = @type", a.Int(0), a.Enum<FolderTypes>(1));
                case "getFoldersByUserID": return Folders(store, "MWuserID = @id AND FolderID <= 0 AND Type = @type", a.Int(0), a.Enum<FolderTypes>(1));
                case "getFoldersByFolderID": return Folders(store, "FolderID = @id AND Type = @type", a.Int(0), a.Enum<FolderTypes>(1));
                // A student's folders are those their teacher (MWadminID) keeps for the class.
                case "getAllFoldersByStudentID": return Folders(store, StudentsTeacher + " AND Type = @type", a.Int(0), a.Enum<FolderTypes>(1));
                case "getClassesByStudentID": return Folders(store, StudentsTeacher + " AND Type = @type", a.Int(0), FolderTypes.Classroom);

                case "getProblem": return store.Query<SyvilinProblem>("SyvilinProblems", "ID = @id", ("@id", a.Int(0))).FirstOrDefault() ?? new SyvilinProblem();
                case "saveProblem": return store.Save("SyvilinProblems", "ID", a.Record<SyvilinProblem>(0));
                case "deleteProblem": store.Execute("DELETE FROM SyvilinProblems WHERE ID = @id", ("@id", a.Int(0))); return true;
                case "getMobileProblemsByUserID": return Rows<SyvilinProblem>(store, "SyvilinProblems", "MWuserID", a);
                case "getMobileProblemsByFolderID": return Rows<SyvilinProblem>(store, "SyvilinProblems", "FolderID", a);
                case "getMobileProblemsCountByUserID": return store.Count("SyvilinProblems", "MWuserID = @id", ("@id", a.Int(0)));
                case "getMobileProblemsCountByFolderID": return store.Count("SyvilinProblems", "FolderID = @id", ("@id", a.Int(0)));

                case "getSolution": return store.Query<SyvilinSolution>("SyvilinSolutions", "ID = @id", ("@id", a.Int(0))).FirstOrDefault() ?? new SyvilinSolution();
                case "saveSolution": return store.Save("SyvilinSolutions", "ID", a.Record<SyvilinSolution>(0));
                case "getMobileSolutionsByUserID": return Rows<SyvilinSolution>(store, "SyvilinSolutions", "MWuserID", a);
                case "getMobileSolutionsCountByUserID": return store.Count("SyvilinSolutions", "MWuserID = @id", ("@id", a.Int(0)));

                case "saveOrder": store.Save("SyvilinOrders", null, a.Record<SyvilinOrder>(0)); return Void;
            }
            throw new KeyNotFoundException(operation);
        }

        const string StudentsTeacher = "MWuserID = (SELECT MWadminID FROM SyvilinUsers WHERE MWuserID = @id AND MWadminID <> 0)";

        static SyvilinFolder[] Folders(Store store, string where, int id, FolderTypes type)
        {
            return store.Query<SyvilinFolder>("SyvilinFolders", where + " ORDER BY Name", ("@id", id), ("@type", type)).ToArray();
        }

        /// <summary>Rows startrow to endrow (from 1, both included), newest first.</summary>
        static T[] Rows<T>(Store store, string table, string column, Args a) where T : new()
        {
            return store.Query<T>(table, column + " = @id ORDER BY ID DESC LIMIT @count OFFSET @offset",
                ("@id", a.Int(0)), ("@count", Math.Max(0, a.Int(2) - a.Int(1) + 1)), ("@offset", Math.Max(0, a.Int(1) - 1))).ToArray();
        }

        static string Reply(XName call, object result)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement(call.LocalName + "Response", call.NamespaceName);
                if (result != Void)
                    new DataContractSerializer(result.GetType(), call.LocalName + "Result", call.NamespaceName).WriteObject(writer, result);
                writer.WriteEndElement();
            });
        }

        static string Fault(string message)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement("s", "Fault", EnvelopeNamespace);
                writer.WriteElementString("faultcode", "s:Server");
                writer.WriteElementString("faultstring", message);
                writer.WriteEndElement();
            });
        }

        static string Envelope(Action<XmlWriter> body)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", EnvelopeNamespace);
                writer.WriteStartElement("s", "Body", EnvelopeNamespace);
                body(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>The parameters of a call, in the order the operation declares them.</summary>
        class Args
        {
            readonly XElement[] elements;

            public Args(XElement[] elements)
            {
                this.elements = elements;
            }

            public int Int(int i) => XmlConvert.ToInt32(elements[i].Value);

            public long Long(int i) => XmlConvert.ToInt64(elements[i].Value);

            public string String(int i) => elements[i].Value;

            public T Enum<T>(int i) where T : struct => System.Enum.Parse<T>(elements[i].Value);

            public T Record<T>(int i) => (T)new DataContractSerializer(typeof(T), elements[i].Name.LocalName, elements[i].Name.NamespaceName).ReadObject(elements[i].CreateReader());
        }
    }
}
