/*
 * Exercises the Checker's in-memory store through IServiceContext. Post creates a run and returns
 * its Id; Get requests read runs, items, CSV log lines and XML; Put updates and Delete removes.
 * Runs are created through the service, but items are added straight to Database.RcCheckResultItem
 * with ids chosen here. Other tests call the builders directly to check key uniqueness under
 * parallel inserts and filtering after a throwing predicate. One test reflects on ServiceContext's
 * private CreateInstance. The Database lists are static, so every test sees rows left by others
 * and asserts only on its own ids.
 */
using OpenCvSharp;
using System;
using System.IO;
using System.Linq;
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Checker.PseudoDatabase;
using Xunit;

/// <summary>
/// The Checker's services reached through ServiceContext, as the client calls them. Mono can't set
/// a property typed with a WPF-holding class by reflection, which the builders do for every item
/// create and update: items are put into the store's list here, with no images or criteria.
/// </summary>
public class CheckerServiceTests : IDisposable
{
    /// <summary>
    /// A new context for each test instance; the data it reaches lives in the shared static
    /// Database lists.
    /// </summary>
    private readonly IServiceContext context = new ServiceContext();
    private readonly string folder = Path.Combine(Path.GetTempPath(), "CheckerServiceTests" + Guid.NewGuid().ToString("N"));

    public CheckerServiceTests() => Directory.CreateDirectory(folder);

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Returns the new run's Id and links each item to it. Item ids continue from the highest one
    /// in the store, and DefaultIfEmpty gives 0 on an empty list, so the first item ever gets 1.
    /// </summary>
    private int CreateRun(string sourceFolder, params CheckResultItem[] items)
    {
        var id = context.Post(new CheckResultCreateRequest { StartDateTime = new DateTime(2024, 5, 6, 7, 8, 9), SourceFolder = sourceFolder }).Id;
        foreach (var item in items)
        {
            item.CheckResultId = id;
            item.CheckResultItemId = Database.RcCheckResultItem.Select(x => x.CheckResultItemId).DefaultIfEmpty().Max() + 1;
            Database.RcCheckResultItem.Add(item);
        }
        return id;
    }

    /// <summary>
    /// Rectangle X and Rate both follow x, so items can be told apart: x = 2 gives X 2 and Rate
    /// 14.5.
    /// </summary>
    private static CheckResultItem Item(LinePosition position, LineColor color, int x, int? rank, bool isToDelete = false) => new CheckResultItem
    {
        MatchedRectangle = new Rect(x, 20, 30, 40),
        Rate = 12.5 + x,
        MinValue = 0.25,
        MaxValue = 0.875,
        Position = position,
        Color = color,
        Rank_AI_Sub = rank,
        IsToDelete = isToDelete,
        Latitude = 35.5,
        Longitude = 139.25,
    };

    /// <summary>
    /// The anonymous-type key compares values field by field and leaves out the ids, which differ
    /// between a run and its copy read back from the log.
    /// </summary>
    private static object Key(CheckResultItem x) => new { x.MatchedRectangle, x.Rate, x.MinValue, x.MaxValue, x.Position, x.Color, x.HasBeenChecked, x.Rank_AI_Sub, x.IsToDelete, x.Latitude, x.Longitude };

    [Fact]
    public void Run_CreateGetUpdateDelete_WithItsItems()
    {
        // Two runs, so reads, updates and deletes can be shown to touch only the run asked for.
        var id = CreateRun(@"C:\写真", Item(LinePosition.Left, LineColor.White, 1, 3), Item(LinePosition.Right, LineColor.Orange, 2, 1));
        var otherId = CreateRun(null, Item(LinePosition.Left, LineColor.White, 3, 2));

        Assert.Equal(@"C:\写真", context.Get(new CheckResultRequest { Id = id }).SourceFolder);
        Assert.Contains(context.Get(new CheckResultsRequest()), x => x.CheckResultId == otherId);
        var items = context.Get(new CheckResultItemsRequest { CheckResultId = id }).ToList();
        // Items come back in the order they were added: X 1, then 2.
        Assert.Equal(new[] { 1, 2 }, items.Select(x => x.MatchedRectangle.Value.X));
        Assert.Equal(2, context.Get(new CheckResultItemRequest { Id = items[1].CheckResultItemId }).MatchedRectangle.Value.X);

        // The update request is built from the fetched run with SourceFolder overridden.
        context.Put(new CheckResultUpdateRequest(context.Get(new CheckResultRequest { Id = id })) { SourceFolder = @"D:\" });
        Assert.Equal(@"D:\", context.Get(new CheckResultRequest { Id = id }).SourceFolder);
        Assert.Null(context.Get(new CheckResultRequest { Id = otherId }).SourceFolder);

        context.Delete(new CheckResultItemDeleteRequest { Id = items[0].CheckResultItemId });
        Assert.Single(context.Get(new CheckResultItemsRequest { CheckResultId = id }));

        context.Delete(new CheckResultDeleteRequest { Id = id });
        Assert.Null(context.Get(new CheckResultRequest { Id = id }));
        Assert.NotNull(context.Get(new CheckResultRequest { Id = otherId }));
    }

    [Fact]
    public void MissingId_GivesNull()
    {
        // -5 is never issued as an id, so both lookups must give null instead of throwing.
        Assert.Null(context.Get(new CheckResultRequest { Id = -5 }));
        Assert.Null(context.Get(new CheckResultItemRequest { Id = -5 }));
    }

    [Fact]
    public void LogLines_ReadBack_GiveTheSameItems()
    {
        // The source folder holds a comma and double quotes, so reading the log back shows the
        // field survives quoting intact. The second item has a null rank and is marked for
        // deletion.
        var id = CreateRun(@"C:\写真,""1""", Item(LinePosition.Left, LineColor.White, 1, 3), Item(LinePosition.Right, LineColor.Orange, 2, null, true));
        var lines = context.Get(new CheckResultItemLogStringsRequest { CheckResultId = id }).ToList();

        // The first line is the header: CheckResultItemLog's property names, in the order
        // GetProperties returns them, joined by commas. Then comes one line per item.
        Assert.Equal(string.Join(",", typeof(CheckResultItemLog).GetProperties().Select(x => x.Name)), lines[0]);
        Assert.Equal(3, lines.Count);
        // Position and colour are written as Japanese words: Left/White as 左,白 and Right/Orange as
        // 右,黄.
        Assert.Contains(",左,白,", lines[1]);
        Assert.Contains(",右,黄,", lines[2]);

        var path = Path.Combine(folder, "Result.csv");
        File.WriteAllLines(path, lines);
        // Loading the log file creates a new run. Key then shows every logged value survives,
        // including the null rank and the delete flag.
        var newId = context.Post(new CheckResultItemFromLogRequest { LogFilePath = path }).CheckResultId;

        Assert.NotEqual(id, newId);
        Assert.Equal(@"C:\写真,""1""", context.Get(new CheckResultRequest { Id = newId }).SourceFolder);
        Assert.Equal(
            context.Get(new CheckResultItemsRequest { CheckResultId = id }).Select(Key),
            context.Get(new CheckResultItemsRequest { CheckResultId = newId }).Select(Key));
    }

    [Fact]
    public void Xml_RoundTrip_Twice()
    {
        var path = Path.Combine(folder, "log.xml");
        // Two writes to the same path. The second read must give the second comment, so the
        // earlier content is replaced and the file still loads.
        foreach (var comment in new[] { "一回目", "二回目" })
        {
            context.Put(new XmlSerializeRequest { SerializableObject = new CheckResultItemLog { コメント = comment, 剥離率 = 0.5 }, XmlFilePath = path });
            var read = context.Get(new XmlDeserializeRequest<CheckResultItemLog> { XmlFilePath = path }).DeserializedObject;
            Assert.Equal(comment, read.コメント);
            Assert.Equal(0.5, read.剥離率);
            // Loaded again with XmlDocument, so the file is checked to hold an element named コメント,
            // not just something the same serializer can read.
            var document = new System.Xml.XmlDocument();
            document.Load(path);
            Assert.Equal(comment, document.DocumentElement["コメント"].InnerText);
        }
    }

    [Fact]
    public void Inserts_OnManyThreads_GetDistinctKeys()
    {
        var ids = new System.Collections.Concurrent.ConcurrentBag<int>();
        // 1000 inserts from parallel threads. Each Execute must return a distinct Id.
        System.Threading.Tasks.Parallel.For(0, 1000, i => ids.Add(new InsertBuilder<CheckResult>(new CheckResultCreateRequest { SourceFolder = "parallel" }).Execute().Id));

        Assert.Equal(1000, ids.Distinct().Count());
        // Matching stored ids to returned ones shows no insert was lost or stored twice.
        Assert.Equal(ids.OrderBy(x => x), Database.RcCheckResult.Where(x => x.SourceFolder == "parallel").Select(x => x.CheckResultId).OrderBy(x => x));
    }

    [Fact]
    public void Filter_AfterAThrow_NeitherRepeatsMatchesNorHidesTheError()
    {
        var ids = new[] { context.Post(new CheckResultCreateRequest()).Id, context.Post(new CheckResultCreateRequest()).Id };
        var thrown = false;
        // The predicate throws once, on the second run. The result must still list both runs once
        // each, in order.
        var found = new SelectBuilder<CheckResult>().Where(x =>
        {
            if (x.CheckResultId == ids[1] && !thrown)
            {
                thrown = true;
                throw new InvalidOperationException();
            }
            return ids.Contains(x.CheckResultId);
        }).Execute();
        Assert.Equal(ids, found.Select(x => x.CheckResultId));

        // A predicate that always throws must let the exception out of Execute.
        Assert.Throws<InvalidOperationException>(() => new SelectBuilder<CheckResult>().Where(x => throw new InvalidOperationException()).Execute());
    }

    /// <summary>
    /// Images can't be run here, so each detection and preparation service is only built the way
    /// ServiceContext builds it: every constructor parameter must find its manager by name.
    /// </summary>
    [Fact]
    public void EveryDetectionAndPreparationService_GetsItsManagers()
    {
        // CreateInstance is private, so it is reached by reflection and invoked on the test's
        // context as ServiceContext would use it.
        var createInstance = typeof(ServiceContext).GetMethod("CreateInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var services = typeof(ServiceContext).Assembly.GetTypes()
            .Where(x => x.Name.EndsWith("Service") && (x.Namespace.EndsWith(".Detection") || x.Namespace.EndsWith(".Preparation")))
            .ToList();

        Assert.Equal(8, services.Count);
        foreach (var service in services)
        {
            var instance = createInstance.Invoke(context, new object[] { service });
            // Every private instance field is taken as a manager, and each must be non-null after
            // construction.
            var managers = service.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Select(x => x.GetValue(instance)).ToList();
            Assert.NotEmpty(managers);
            Assert.All(managers, Assert.NotNull);
        }
    }
}
