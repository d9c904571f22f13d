/*
 * Covers small helpers in Teldalia.TrafficLane.AI: the Setting_AI XML store beside the program,
 * the list-view formatting of a CheckResultItemAI, SetXYForAI, ProgressInfo.Init, and the JSON
 * serializers for request and result dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Teldalia.TrafficLane.AI;
using Xunit;

namespace TeldaliaTrafficLane.Tests
{
    public class AIHelperTests
    {
        [Fact]
        public void SettingAIStoresValuesBesideTheProgram()
        {
            // An empty progress value reads back as "0".
            Setting_AI.SetValue("AI/Progress", "");
            Assert.Equal("0", Setting_AI.GetProgress());

            // The two keys differ only in case, and a third spelling reads the later value. The
            // saved file holds one ai/Test/Folder node, so keys are matched without regard to case
            // and stored under one element path.
            Setting_AI.SetValue("ai/Test/Folder", "c");
            Setting_AI.SetValue("AI/TEST/folder", "d");
            Setting_AI.SetProgress("5");

            Assert.Equal("d", Setting_AI.GetValue("Ai/Test/Folder"));
            Assert.Equal("5", Setting_AI.GetProgress());
            // A key that was never set gives an empty string, not null.
            Assert.Equal("", Setting_AI.GetValue("ai/missing"));
            var saved = new XmlDocument();
            saved.Load(Path.Combine(Application.StartupPath, "Setting_AI.xml"));
            Assert.Equal("5", saved.SelectSingleNode("ai/Progress").InnerText);
            Assert.Single(saved.SelectNodes("ai/Test/Folder"));
        }

        [Fact]
        public void ListViewShowsRateRatingsAndLocation()
        {
            var item = new CheckResultItemAI { 剥離率 = 0.123, 評価 = 3, AI評価 = 1, Latitude = 35.5, チェック済 = null };
            var view = new CheckResultItemAIListView(item);

            Assert.Equal(0.123.ToString("##0.0 %"), view.剥離率);
            // 評価 3 shows 〇 and AI評価 1 shows ×. The latitude prints with six decimals, the unset
            // longitude prints empty, and a null チェック済 reads as not checked.
            Assert.Equal("〇", view.診断結果);
            Assert.Equal("×", view.AI診断結果);
            Assert.Equal("35.500000", view.緯度);
            Assert.Equal("", view.経度);
            Assert.False(view.確認済);
            var marks = new List<string>();
            // The view reads the item each time, so changing 評価 changes the mark: 0 gives ―, 1 ×,
            // 2 △, 3 〇, and 4 or null give an empty string.
            foreach (var rating in new int?[] { 0, 1, 2, 3, 4, null }) {
                item.評価 = rating;
                marks.Add(view.診断結果);
            }
            Assert.Equal(new[] { "―", "×", "△", "〇", "", "" }, marks);
        }

        [Fact]
        public void SetXYForAIGivesTheRegionsCorner()
        {
            var item = new CheckResultItemAI(new PhotoInfoAI { PhotoWidth = 640, PhotoHeight = 480 }) { X座標 = 300, Y座標 = 40, 幅 = 51, 高さ = 20 };

            // With X座標 300 and Y座標 40 on a 640x480 photo, X and Y come out as 300 and 40.
            item.SetXYForAI();

            Assert.Equal(300, item.X);
            Assert.Equal(40, item.Y);
        }

        [Fact]
        public void ProgressInitClearsStepOnlyWhenAsked()
        {
            var info = new ProgressInfo { Step1000 = 500, IsCancelled = true, IsWorking = true, Count_Error = 2, Message = "m" };

            // Init() without true resets IsWorking, Count_Error and Message but keeps Step1000 and
            // IsCancelled.
            info.Init();
            Assert.Equal(500, info.Step1000);
            Assert.True(info.IsCancelled);
            Assert.False(info.IsWorking);
            Assert.Equal(0, info.Count_Error);
            Assert.Equal("", info.Message);

            info.Init(true);
            Assert.Equal(0, info.Step1000);
            Assert.False(info.IsCancelled);
        }

        [Fact]
        public void RequestAndResultJsonUseObjectDictionaries()
        {
            var request = new Dictionary<string, List<RequestJson>> { ["photo"] = new List<RequestJson> { new RequestJson { FileName = "a.png", Photo_filename = "p.jpg" } } };
            var stream = new MemoryStream();
            RequestJson.SerializerDic.WriteObject(stream, request);
            // Photo_filename is left out of the written JSON, and the list sits under its
            // dictionary key as a plain object member.
            Assert.Equal("{\"photo\":[{\"FileName\":\"a.png\"}]}", Encoding.UTF8.GetString(stream.ToArray()));

            var json = Encoding.UTF8.GetBytes("{\"a.png\":{\"Image_filename\":\"a.png\",\"result\":\"2\"}}");
            // Each result key maps straight to a ResultJson object.
            var result = (Dictionary<string, ResultJson>)ResultJson.SerializerDic.ReadObject(new MemoryStream(json));
            Assert.Equal("2", result["a.png"].result);
        }
    }
}
