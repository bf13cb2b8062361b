/*
 * Prints the JSON that a log document builds from one field object, then sets that JSON and prints
 * it again.
 */
#:project ../src/GALREVAN.Framework.Logging.Providers.SqlServer.csproj
#:property PublishAot=false
using GALREVAN.Framework.Logging.Providers.SqlServer.Entities;

var doc = new LogDocument { FieldObjs = [new FieldObj { StringField = "user", ObjectField = "ana" }] };
Console.WriteLine(doc.Fields);
doc.Fields = args.Length > 0 ? args[0] : "[{\"StringField\":\"id\",\"ObjectField\":42}]";
Console.WriteLine(doc.Fields);
