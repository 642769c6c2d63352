/*
 * Runs ConnectToApi and EnableAppClass against a FakeWebService started per case and checks both
 * the request each member sends and how it maps the reply. Serve records the service address in
 * UrlWeb.txt at the path the code builds, and that file is how the requests reach the fake
 * service. Each case reads Path, Query, Body or a form part from the service after the call
 * returns. The last case disposes the service first, so every member meets a refused connection.
 * InWorkingDirectory gives each case a fresh directory and runs the cases one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using JallaTia.Classes;
using JallaTia.Enums;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>
    /// ConnectToApi against a local web service whose address is put in UrlWeb.txt.
    /// </summary>
    public class ConnectToApiTests : InWorkingDirectory
    {
        /// <summary>
        /// Starts a service with the given reply handler and writes its address to UrlWeb.txt; the
        /// caller disposes it, which stops the listener but leaves the file in place.
        /// </summary>
        private static FakeWebService Serve(Func<FakeWebService, Tuple<int, string>> answer)
        {
            var service = new FakeWebService(answer);
            File.WriteAllText(CodePath("UrlWeb.txt"), service.Url);
            return service;
        }

        [Fact]
        public void GetRemainingSpaceUserReadsTheMegabytesOfTheReply()
        {
            // The reply carries an extra LevelUser field, and only RemainingSpace is expected
            // back.
            using (var service = Serve(s => Tuple.Create(200, "{\"RemainingSpace\":512.5,\"LevelUser\":2}")))
            {
                Assert.Equal(512.5, new ConnectToApi().GetRemainingSpaceUser("admin@gmail.com"));
                Assert.Equal("/api/Capacity", service.Path);
                // Query is URL-decoded by the service, so the address is matched in its plain
                // form.
                Assert.Contains("email=admin@gmail.com", service.Query);
            }
            // The same body with status 500 must still give 0, so the status code decides and a
            // parseable body is not enough.
            using (Serve(s => Tuple.Create(500, "{\"RemainingSpace\":512.5}")))
            {
                Assert.Equal(0, new ConnectToApi().GetRemainingSpaceUser("admin@gmail.com"));
            }
        }

        [Fact]
        public void SendSmsPostsTheMessageAndGivesTheReplyOrEmpty()
        {
            using (var service = Serve(s => Tuple.Create(200, "\"sent\"")))
            {
                // The JSON string comes back as sent, quotes included, with nothing unwrapped.
                Assert.Equal("\"sent\"", new ConnectToApi().SendSms("code 12345", "09120000000", false));
                Assert.Equal("/api/Sms", service.Path);
                // Body is not decoded, so the space in the message is checked as it goes over the
                // wire, %20.
                Assert.Contains("message=code%2012345", service.Body);
                Assert.Contains("phoneNumber=09120000000", service.Body);
            }
            using (Serve(s => Tuple.Create(400, "bad number")))
            {
                Assert.Equal("", new ConnectToApi().SendSms("code 12345", "0", false));
            }
        }

        [Fact]
        public void SendFileToServerUploadsTheZipWhoseMD5TheServiceEchoes()
        {
            var zip = CodePath("Sql_Sales.zip");
            // The cast wraps every 256 steps (256 becomes 0), so the 3000 bytes hold every byte
            // value and would catch any change to the binary content on its way through the
            // multipart body.
            File.WriteAllBytes(zip, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
            // The handler hashes the bytes of the zip part as the service received them and
            // replies with the lowercase hex digest as a JSON string.
            Func<FakeWebService, Tuple<int, string>> echoMD5 = s => Tuple.Create(200,
                "\"" + BitConverter.ToString(MD5.Create().ComputeHash(s.Part("zip"))).Replace("-", "").ToLowerInvariant() + "\"");

            using (var service = Serve(echoMD5))
            {
                var response = new ConnectToApi().SendFileToServer("admin@gmail.com", zip, "Sql_Sales.zip", true, "{BACKNAME} sent", "token-1");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // Trimming the quotes leaves the bare digest, which must equal CheckSum's hash of
                // the local file, so the upload arrived byte for byte.
                Assert.Equal(new CheckSum().CalculateHash(new SendBackupModel() { ZipPath = zip }), response.Content.Trim('"'));
                Assert.Equal("/api/BackupUpload", service.Path);
                Assert.Contains("filename=\"Sql_Sales.zip\"", service.Body);
                Assert.Equal("{\"email\":\"admin@gmail.com\"}", service.Text("SendBackupZipFile"));
                // The IsSendSms flag is expected in .NET's bool text form, True.
                Assert.Equal("True", service.Text("IsSendSms"));
                Assert.Equal("{BACKNAME} sent", service.Text("CustomMessage"));
                Assert.Equal("token-1", service.Text("Token"));
            }
        }

        [Fact]
        public void CheckValidateEmailGivesTheServicesAnswerAndUnknownForAnyOther()
        {
            using (var service = Serve(s => Tuple.Create(200, "\"EmailExpired\"")))
            {
                Assert.Equal(AccesFunctionType.EmailExpired, new ConnectToApi().CheckValidateEmail("admin@gmail.com", false));
                Assert.Equal("/api/ValidateEmail", service.Path);
            }
            // A bare number is not one of the quoted answers, so it must map to
            // UnknowOccuredInValidate.
            using (Serve(s => Tuple.Create(200, "7")))
            {
                Assert.Equal(AccesFunctionType.UnknowOccuredInValidate, new ConnectToApi().CheckValidateEmail("admin@gmail.com", false));
            }
        }

        [Fact]
        public void GetExpireDateGivesTheRepliedDateAsTicks()
        {
            using (var service = Serve(s => Tuple.Create(200, "\"2030-01-02T03:04:05\"")))
            {
                // The ISO date in the reply is expected back as the decimal string of its DateTime
                // ticks.
                Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5).Ticks.ToString(), new ConnectToApi().GetExpireDate("admin@gmail.com"));
                Assert.Equal("/api/ExpireDate", service.Path);
            }
        }

        [Fact]
        public void SendJobInfoPostsTheReport()
        {
            using (var service = Serve(s => Tuple.Create(200, "")))
            {
                new ConnectToApi().SendJobInfo("admin@gmail.com", new JobInfo() { JobID = 7, BackupName = "Gartevel6_Data", SendBackupToServer = SendBackupStatus.Succeded });

                Assert.Equal("/api/JobInfo", service.Path);
                Assert.Contains("email=admin@gmail.com", service.Query);
                Assert.Contains("\"BackupName\":\"Gartevel6_Data\"", service.Body);
                // The enum value is expected as its number, 2, not as its name.
                Assert.Contains("\"SendBackupToServer\":2", service.Body);
            }
        }

        [Fact]
        public void GetMACIdFromServerGivesTheStoredIdWithoutItsQuotes()
        {
            using (var service = Serve(s => Tuple.Create(200, "\"0A1B2C3D4E5FWD-123\"")))
            {
                // The stored id is returned with the surrounding JSON quotes removed.
                Assert.Equal("0A1B2C3D4E5FWD-123", new EnableAppClass().GetMACIdFromServer("42"));
                Assert.Equal("/api/User", service.Path);
                Assert.Contains("UserID=42", service.Query);
            }
        }

        [Fact]
        public void WhenTheServiceCannotBeReachedEachMemberGivesItsEmptyAnswer()
        {
            var zip = CodePath("Sql_Sales.zip");
            File.WriteAllText(zip, "zip");
            // The address stays in UrlWeb.txt, but after Dispose nothing listens on that port, so
            // every call below fails to connect.
            Serve(s => Tuple.Create(200, "")).Dispose();
            var api = new ConnectToApi();

            Assert.Equal(0, api.GetRemainingSpaceUser("admin@gmail.com"));
            Assert.Equal("", api.SendSms("code", "09120000000", false));
            Assert.Equal(AccesFunctionType.UnknowOccuredInValidate, api.CheckValidateEmail("admin@gmail.com", false));
            Assert.Equal("", api.GetExpireDate("admin@gmail.com"));
            Assert.Equal("", new EnableAppClass().GetMACIdFromServer("42"));
            var response = api.SendFileToServer("admin@gmail.com", zip, "Sql_Sales.zip", false, "", "");
            // Without a connection, the response has a status other than OK and no content.
            Assert.NotEqual(HttpStatusCode.OK, response.StatusCode);
            Assert.True(string.IsNullOrEmpty(response.Content));
        }
    }
}
