/*
 * Tests feed a quadratic or an empty line through LauncherStart.Type. They then check the returned
 * CommandParser and the generated page text, reading the JSON payloads of its $.publish calls
 * through Injected. Other tests check the seeded Config values and local user, how a subscription
 * changes the solution payload, and the glossary and example API calls.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalleTo.Tests
{
    /// <summary>
    /// xUnit runs tests of one named collection one at a time, and these tests share the local user
    /// record that OnlyASubscriberSeesEveryStep changes.
    /// </summary>
    [Collection("ZalleTo")]
    public class StartAndSolveTests
    {
        const string Quadratic = "x^2-5x+6=0";

        static JObject Injected(string page, string message)
        {
            // Single throws when no line or more than one line publishes the message, so a missing
            // or repeated publish fails the test.
            string line = page.Split('\n').Single(l => l.Contains("$.publish('" + message + "'"));
            // Takes the text from the first '[' to the last ']' inclusive and returns the array's
            // first element: "$.publish('chat/insertText', [{"numTopics":3}])" gives an object
            // whose numTopics is 3.
            return JArray.Parse(line.Substring(line.IndexOf('['), line.LastIndexOf(']') - line.IndexOf('[') + 1)).Value<JObject>(0);
        }

        [Fact]
        public void InitSeedsTheSubjectAndTheLocalUser()
        {
            Assert.Equal("Algebra", Config.Get("subject"));
            Assert.Equal("Android", Config.Get("platform"));
            Assert.Single(DataLocalHelper.GetConnection().Query<SyvilinUserLocal>("SELECT * FROM SyvilinUserLocal"));
        }

        [Fact]
        public void AQuadraticGivesItsTopicsThroughParse()
        {
            string page;
            CommandParser parser = LauncherStart.Type(Quadratic, "1", out page);

            Assert.Equal(CommandType.Solve, parser.Type);
            Assert.Contains("Solve for x", parser.Topics.Keys);
            Assert.Contains("1) " + parser.Topics.Keys.First(), page);
            // The topic count in the published payload must match the parser's own topic list.
            Assert.Equal(parser.Topics.Count, Injected(page, "chat/insertText").Value<int>("numTopics"));
        }

        [Fact]
        public void SolvingForATopicInjectsTheAnswerBubble()
        {
            string page;
            CommandParser parser = LauncherStart.Type(Quadratic, "1", out page);
            JObject solution = Injected(page, "chat/insertSolution");

            Assert.Equal("Solve for x", parser.SelectedTopicText);
            Assert.False(solution.Value<bool>("error"));
            Assert.Contains("class=\"Explanation\"><script type=\"math/mml\"><math>", solution.Value<string>("content"));
            // With no subscription, the content keeps the upgrade placeholder.
            Assert.Contains("[[ActionUpgrade]]", solution.Value<string>("content"));
            Assert.Contains("solving/done", page);
        }

        [Fact]
        public void OnlyASubscriberSeesEveryStep()
        {
            SyvilinUserDTO user = SyvilinUserDTO.getLocal();
            // Saving an end date a week ahead makes the local user a subscriber before the solve
            // runs.
            user.MWSubscriptionEndDate = System.DateTime.UtcNow.AddDays(7);
            user.saveLocal();
            string page;
            LauncherStart.Type(Quadratic, "1", out page);
            API.signOut();
            JObject solution = Injected(page, "chat/insertSolution");

            Assert.True(solution.Value<bool>("hasSubscription"));
            Assert.False(solution.Value<bool>("error"));
            Assert.DoesNotContain("[[ActionUpgrade]]", solution.Value<string>("content"));
            // More than three pieces after the split means at least three Explanation blocks.
            Assert.True(solution.Value<string>("content").Split("class=\"Explanation\"").Length > 3);
        }

        [Fact]
        public void GlossaryAndExampleReturnText()
        {
            string definition = API.getGlossaryDefinition(new getGlossaryDefinitionData { index = 0 }).Result;
            APIResult example = API.generateExample("14").Result;

            Assert.Contains("abscissa", definition);
            Assert.Equal(APIResultCode.Success, example.status);
            Assert.Contains("x", example.data);
        }

        [Fact]
        public void AnEmptyLineIsEchoedWithNoTopicsAndNotSolved()
        {
            string page;
            CommandParser parser = LauncherStart.Type("", "", out page);

            Assert.Equal(CommandType.NoTopics, parser.Type);
            Assert.Equal(0, Injected(page, "chat/insertText").Value<int>("numTopics"));
            Assert.Contains("Editor: $.publish('editor/erase')", page);
            // Empty input still clears the editor but never starts solving.
            Assert.DoesNotContain("solving/start", page);
        }
    }
}
