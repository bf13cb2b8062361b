/*
 * A log entry entity for the "LogDocument" table that keeps its structured fields in memory as a
 * FieldObj list and stores them as one JSON text column. Reading Fields serializes the list, and
 * assigning Fields parses JSON back into it, so both properties work on the same data.
 */
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALREVAN.Framework.Logging.Providers.SqlServer.Entities
{
    [Table("LogDocument")]
    public class LogDocument
    {
        public string Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Level { get; set; }
        public string Message { get; set; }
        public string MessageTemplate { get; set; }
        /// <summary>
        /// Not mapped, so it reaches the database only through Fields.
        /// </summary>
        [NotMapped]
        public virtual List<FieldObj> FieldObjs { get; set; }
        public virtual string Fields
        {
            get
            {
                // A null list gives a null column, and null properties are left out of the JSON.
                if (FieldObjs != null)
                    return JsonSerializer.Serialize(FieldObjs, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true,
                        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                    });
                return null;
            }
            set
            {
                // Blank or whitespace text clears the list.
                if (string.IsNullOrWhiteSpace(value))
                {
                    FieldObjs = null;
                    return;
                }

                try
                {
                    FieldObjs = JsonSerializer.Deserialize<List<FieldObj>>(value, new JsonSerializerOptions()
                    {
                        PropertyNameCaseInsensitive = true,
                        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                    });
                }
                catch (Exception x)
                {
                    // On malformed JSON, FieldObjs keeps its previous value.
                    Console.WriteLine(x);
                }
            }
        }

    }
    public class FieldObj
    {
        public string StringField { get; set; }
        /// <summary>
        /// When read back from JSON, this holds a JsonElement.
        /// </summary>
        public object ObjectField { get; set; }

    }
}
