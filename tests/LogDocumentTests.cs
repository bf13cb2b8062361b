/*
 * Checks that a log document keeps its Fields JSON string and FieldObjs list in step both ways,
 * reports bad JSON on the console without losing the list, and maps only the JSON column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GALREVAN.Framework.Logging.Providers.SqlServer.Entities;
using Microsoft.EntityFrameworkCore;
using Xunit;

public class LogDocumentTests
{
    class LogContext : DbContext
    {
        public DbSet<LogDocument> Logs { get; set; }
        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseSqlServer("Server=.;Database=Logs");
    }

    [Fact]
    public void FieldsWritesFieldObjsAsJson()
    {
        var doc = new LogDocument();
        Assert.Null(doc.Fields);
        doc.FieldObjs = new List<FieldObj> { new FieldObj { StringField = "é<&>", ObjectField = 1 } };
        // Non-ASCII and HTML-sensitive characters are expected unescaped, unlike the default
        // System.Text.Json encoder.
        Assert.Equal("[{\"StringField\":\"é<&>\",\"ObjectField\":1}]", doc.Fields);
        doc.FieldObjs.Add(new FieldObj { StringField = "b" });
        // Reading Fields after Add shows the getter serializes the live list; null ObjectField is
        // omitted.
        Assert.EndsWith(",{\"StringField\":\"b\"}]", doc.Fields);
    }

    [Fact]
    public void FieldsReadsJsonIntoFieldObjs()
    {
        // Lowercase names still bind, and the nested ObjectField comes back as a JsonElement.
        var doc = new LogDocument { Fields = "[{\"stringfield\":\"a\",\"objectfield\":{\"n\":[1,2]}}]" };
        Assert.Equal("a", Assert.Single(doc.FieldObjs).StringField);
        Assert.Equal(2, ((JsonElement)doc.FieldObjs[0].ObjectField).GetProperty("n")[1].GetInt32());
        foreach (var blank in new[] { null, "", "  " })
        {
            // Resetting to an empty array first proves the null comes from the blank input itself.
            doc.Fields = "[]";
            doc.Fields = blank;
            Assert.Null(doc.FieldObjs);
        }
    }

    [Fact]
    public void BadJsonIsWrittenToConsoleAndKeepsFieldObjs()
    {
        var doc = new LogDocument { Fields = "[{\"StringField\":\"kept\"}]" };
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // The finally restores the real console writer even if the setter throws.
        try { doc.Fields = "not json"; }
        finally { Console.SetOut(console); }
        Assert.Contains("JsonException", output.ToString());
        Assert.Equal("kept", Assert.Single(doc.FieldObjs).StringField);
    }

    [Fact]
    public void MapsToLogDocumentTableWithFieldsColumnOnly()
    {
        var entity = new LogContext().Model.FindEntityType(typeof(LogDocument));
        Assert.Equal("LogDocument", entity.GetTableName());
        Assert.NotNull(entity.FindProperty("Fields"));
        Assert.Null(entity.FindProperty("FieldObjs"));
    }
}
