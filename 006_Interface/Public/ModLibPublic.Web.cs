/*
 * Client-side data access of the shared library. FntGeneralRetrieveData sends one request per
 * entry of its parallel lists, in order. It builds each body from FntAt lookups, FntOptions and
 * FntPostTables, which walks the panels' control trees through SubCollectPostData. It then either
 * reads the local OfflineData cache through FntOfflineRows, or posts through FntPost and may write
 * the rows back with SubSaveOfflineRows. Progress goes to the page through SubShowProgress, and
 * the token's IsRunning stays true until the last request ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using PeldaVia.Class;
using PeldaVia.Interface;

namespace PeldaVia.Public
{
    // Wire format between this client and the web services (the company's GARMENIX service, the vendor's licence service):
    //   POST {url}/api/{varClassNm}/{varSubMethodNm}  body { varLoginID, varTableName, varTableAlias, varFieldValue, varCharUserID, varCharPassword,
    //        varIntRole, varIntDepartment, varIntPageNum, varIntRefresh, varFieldValueNumType, jOptions: {name: value},
    //        jTables: { <JsonPostDataTableName>: [ {DatabaseFieldName: FillControlValue, ...}, ... ] } }   (one request per entry of the lists)
    //   POST {url}/api/combo/{varTableSource}  body { varFilter, varDisplayMember, varValueMember, varOrderBy, varParameter }
    //   answer { blnSuccess, varMessage, jResult: [rows] }; blnSuccess false = refused, varMessage says why ({url} "" = ModLibVariable.ServiceUrl).
    //   A refusal is thrown to the caller, except with the Normal behaviour: then the page's message control shows it and the request gives no rows.
    public static partial class ModLibPublic
    {
        #region Web Service
        /// <summary>
        /// One HttpClient serves every post; cancellation is per call through the token.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Local SQLite table holding cached rows as JSON, each tagged with varOfflineNm.
        /// </summary>
        private const string OfflineTable = "OfflineData";

        /// <summary>
        /// The number of requests is varClassNm.Count; a shorter list supplies null or 0 for
        /// missing entries through FntAt. Requests run one after another. OfflineOnly reads only
        /// the cache. OnlineFirst posts, falls back to the cache on an HttpRequestException, then
        /// caches what it got. Normal shows a refusal or other non-HTTP error on the page and
        /// yields no rows for that request. Single fills the panels when exactly one row comes
        /// back. Any other exception ends the whole call after the finally block resets progress
        /// and IsRunning.
        /// </summary>
        public static async Task<ObservableCollection<JArray>> FntGeneralRetrieveData(InterPage pgInterface, clsCustomizeCTS ctsToken, string varServiceUrl,
            ModLibVariable.EnmRetrieveDataBehaviour enmRetrieveDataBehaviour, ObservableCollection<string> varLoginID, ObservableCollection<string> varTableName,
            ObservableCollection<string> varTableAlias, ObservableCollection<string> varFieldValue, ObservableCollection<string> varSubMethodNm,
            ObservableCollection<string> varClassNm, ObservableCollection<string> varCharUserID, ObservableCollection<string> varCharPassword,
            ObservableCollection<int> varIntRole, ObservableCollection<string> varIntDepartment, ObservableCollection<int> varIntPageNum,
            ObservableCollection<int> varIntRefresh, ObservableCollection<Layout<View>[]> pnlLayout = null,
            ObservableCollection<InterListing[]> arrListingControls = null, ObservableCollection<object[,]> arrOptions = null,
            ObservableCollection<string> varFieldValueNumType = null)
        {
            var lstResult = new ObservableCollection<JArray>();
            if (ctsToken != null)
            {
                // Lets callers see a retrieval is under way; reset in finally even when a request
                // throws.
                ctsToken.IsRunning = true;
            }
            try
            {
                for (int i = 0; i < varClassNm.Count; i++)
                {
                    // Integer percent before each request: with 3 requests it reports 0, 33 and
                    // 66, and the finally block reports 100.
                    SubShowProgress(pgInterface, true, i * 100 / varClassNm.Count);
                    // An entry without panels gets an empty array, so FntPostTables and
                    // FntOfflineRows need no null check.
                    View[] arrPanel = FntAt(pnlLayout, i) ?? new View[0];
                    var jBody = new JObject
                    {
                        { "varLoginID", FntAt(varLoginID, i) }, { "varTableName", FntAt(varTableName, i) }, { "varTableAlias", FntAt(varTableAlias, i) },
                        { "varFieldValue", FntAt(varFieldValue, i) }, { "varCharUserID", FntAt(varCharUserID, i) }, { "varCharPassword", FntAt(varCharPassword, i) },
                        { "varIntRole", FntAt(varIntRole, i) }, { "varIntDepartment", FntAt(varIntDepartment, i) }, { "varIntPageNum", FntAt(varIntPageNum, i) },
                        { "varIntRefresh", FntAt(varIntRefresh, i) }, { "varFieldValueNumType", FntAt(varFieldValueNumType, i) },
                        { "jOptions", FntOptions(FntAt(arrOptions, i)) }, { "jTables", FntPostTables(arrPanel, FntAt(arrListingControls, i), FntAt(varTableName, i), FntAt(varFieldValue, i)) }
                    };
                    // Cache key of the request: class "Sales" with method "SubSearchSelect" gives
                    // "Sales.SubSearchSelect". The same key is used to save and to read.
                    var varOfflineNm = FntAt(varClassNm, i) + "." + FntAt(varSubMethodNm, i);
                    JArray jRows;
                    // OfflineOnly never touches the network and never writes the cache.
                    if (enmRetrieveDataBehaviour == ModLibVariable.EnmRetrieveDataBehaviour.OfflineOnly)
                    {
                        jRows = FntOfflineRows(varOfflineNm, arrPanel, jBody);
                    }
                    else
                    {
                        // The OnlineFirst fallback covers only HttpRequestException, raised by
                        // EnsureSuccessStatusCode and connection failures. A refusal is a plain
                        // Exception, so that clause does not catch it.
                        try
                        {
                            jRows = await FntPost(varServiceUrl, "api/" + FntAt(varClassNm, i) + "/" + FntAt(varSubMethodNm, i), jBody, ctsToken);
                        }
                        catch (HttpRequestException) when (enmRetrieveDataBehaviour == ModLibVariable.EnmRetrieveDataBehaviour.OnlineFirst)
                        {
                            jRows = FntOfflineRows(varOfflineNm, arrPanel, jBody);
                        }
                        catch (Exception ex) when (enmRetrieveDataBehaviour == ModLibVariable.EnmRetrieveDataBehaviour.Normal && pgInterface != null && !(ex is HttpRequestException) && ctsToken?.IsCancellationRequested != true)
                        {
                            // The filter excludes cancelled requests, so a cancellation propagates
                            // instead of showing a warning.
                            pgInterface.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
                            jRows = new JArray();
                        }
                        // Caches for OnlineFirst, and for any online behaviour given a key column
                        // in varFieldValueNumType. Under OnlineFirst, rows that came from the
                        // cache fallback are written back as well.
                        if (enmRetrieveDataBehaviour == ModLibVariable.EnmRetrieveDataBehaviour.OnlineFirst || !string.IsNullOrEmpty(FntAt(varFieldValueNumType, i)))
                        {
                            SubSaveOfflineRows(varOfflineNm, FntAt(varFieldValueNumType, i), jRows);
                        }
                        // Fills the panels' controls only from a lone row; zero or several rows
                        // leave them as they were.
                        if (enmRetrieveDataBehaviour == ModLibVariable.EnmRetrieveDataBehaviour.Single && jRows.Count == 1)
                        {
                            SubFillControl((JObject)jRows[0], null, null, arrPanel);
                        }
                    }
                    // Index i of the result always belongs to request i.
                    lstResult.Add(jRows);
                }
            }
            finally
            {
                if (ctsToken != null)
                {
                    ctsToken.IsRunning = false;
                }
                // Always ends progress at 100 with an empty text.
                SubShowProgress(pgInterface, false, 100);
            }
            return lstResult;
        }

        /// <summary>
        /// One request to api/combo/{varTableSource}, returned as a one-element collection to match
        /// FntGeneralRetrieveData's shape. A refusal or HTTP error is thrown to the caller;
        /// progress is shown at 0 and reset at the end either way.
        /// </summary>
        public static async Task<ObservableCollection<JArray>> FntRetrieveComboBoxSource(string varServiceUrl, InterPage pgInterface, clsCustomizeCTS ct, bool blnCache,
            string varTableSource, string varFilter = "", string varDisplayMember = "", string varValueMember = "", string varOrderBy = "", string varParameter = "")
        {
            SubShowProgress(pgInterface, true, 0);
            try
            {
                var jBody = new JObject { { "varFilter", varFilter }, { "varDisplayMember", varDisplayMember }, { "varValueMember", varValueMember }, { "varOrderBy", varOrderBy }, { "varParameter", varParameter } };
                return new ObservableCollection<JArray> { await FntPost(varServiceUrl, "api/combo/" + varTableSource, jBody, ct) };
            }
            finally
            {
                SubShowProgress(pgInterface, false, 100);
            }
        }

        /// <summary>Reads the picture's size from its URL into UriImageOriginialSize; with blnRequestSize and ReSize the box takes that size (or that shape at its height).</summary>
        public static async void SubReSizePictureBoxByUrl(UriImageSource uriSource, InterPictureBox picBox, bool blnRequestSize = true)
        {
            // Any failure, such as a network error, is swallowed and the box is left as it was.
            // The method is async void, so callers cannot await it.
            try
            {
                // The request is kept on the picture box's own client as SizeRequestClient.Request
                // while it runs.
                picBox.SizeRequestClient.Request = new HttpRequestMessage(HttpMethod.Get, uriSource.Uri);
                HttpResponseMessage httpResponse = await picBox.SizeRequestClient.SendAsync(picBox.SizeRequestClient.Request);
                // Reads the whole body, then parses only the header bytes for the size.
                Size sz = FntImageSize(await httpResponse.Content.ReadAsByteArrayAsync());
                picBox.UriImageOriginialSize = sz;
                // A 0 x 0 size, meaning an unknown format, never resizes the box.
                if (blnRequestSize && picBox.ReSize && sz.Width > 0 && sz.Height > 0)
                {
                    // Target height is OverrideResizeMeasurement when positive, else the current
                    // HeightRequest.
                    double dblHeight = picBox.OverrideResizeMeasurement > 0 ? picBox.OverrideResizeMeasurement : picBox.HeightRequest;
                    bool blnByHeight = picBox.ResizeMeasurement == ModLibVariable.EnmMeasurement.Height && dblHeight > 0;
                    // Resizing by height keeps the picture's shape: a 400 x 200 picture at height
                    // 100 gets width 400 * 100 / 200 = 200. Otherwise the box takes the picture's
                    // own 400 x 200.
                    picBox.WidthRequest = blnByHeight ? sz.Width * dblHeight / sz.Height : sz.Width;
                    picBox.HeightRequest = blnByHeight ? dblHeight : sz.Height;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns jResult of a successful answer. A non-success status throws
        /// HttpRequestException; a missing or false blnSuccess throws a plain Exception carrying
        /// varMessage.
        /// </summary>
        private static async Task<JArray> FntPost(string varServiceUrl, string varPath, JObject jBody, clsCustomizeCTS ctsToken)
        {
            // An empty URL means ModLibVariable.ServiceUrl. Trailing slashes are trimmed, so base
            // "X/" and path "api/a/b" join as "X/api/a/b".
            string varUrl = (string.IsNullOrEmpty(varServiceUrl) ? ModLibVariable.ServiceUrl : varServiceUrl).TrimEnd('/') + "/" + varPath;
            // Without a token the post cannot be cancelled.
            HttpResponseMessage httpResponse = await httpClient.PostAsync(varUrl, new StringContent(jBody.ToString(Formatting.None), Encoding.UTF8, "application/json"),
                ctsToken?.Token ?? default);
            httpResponse.EnsureSuccessStatusCode();
            JObject jAnswer = JObject.Parse(await httpResponse.Content.ReadAsStringAsync());
            // Anything but a boolean true counts as a refusal, including a missing flag.
            if (jAnswer["blnSuccess"]?.Value<bool>() != true)
            {
                throw new Exception((string)jAnswer["varMessage"] ?? "The service refused the request.");
            }
            // A missing or non-array jResult yields an empty array.
            return jAnswer["jResult"] as JArray ?? new JArray();
        }

        /// <summary>
        /// A null list or an index past its end gives the default: null for strings, 0 for ints.
        /// </summary>
        private static T FntAt<T>(IList<T> lst, int i)
        {
            return lst != null && i < lst.Count ? lst[i] : default(T);
        }

        /// <summary>
        /// Only pages that implement InterProgressControl see progress; a null page or any other
        /// page is ignored.
        /// </summary>
        private static void SubShowProgress(InterPage pgInterface, bool blnInProgress, int intPercent)
        {
            (pgInterface as InterProgressControl)?.SubRaiseProgressChanged(new clsProgressState(blnInProgress ? "Loading..." : "", blnInProgress), intPercent);
        }

        /// <summary>
        /// Reads a 2-row array column by column, with names in row 0 and values in row 1, so
        /// {{"a","b"},{1,null}} gives {"a":1,"b":null}. A null or single-row array gives an empty
        /// object, and a repeated name keeps its last value.
        /// </summary>
        private static JObject FntOptions(object[,] arrOption)
        {
            var jOptions = new JObject();
            for (int c = 0; arrOption != null && arrOption.GetLength(0) > 1 && c < arrOption.GetLength(1); c++)
            {
                jOptions[arrOption[0, c].ToString()] = FntToToken(arrOption[1, c]);
            }
            return jOptions;
        }

        /// <summary>
        /// Null becomes JSON null and a JToken is used as given. Other values go through
        /// JToken.FromObject; if that throws, the value's ToString is stored as a string.
        /// </summary>
        private static JToken FntToToken(object objValue)
        {
            if (objValue == null || objValue is JToken)
            {
                return (JToken)objValue ?? JValue.CreateNull();
            }
            try
            {
                return JToken.FromObject(objValue);
            }
            catch (Exception)
            {
                return objValue.ToString();
            }
        }
        #endregion

        #region Posted Data
        /// <summary>The fill controls of the panels, one row per JsonPostDataTableName (a panel without one posts into the request's table), and the listings' rows.</summary>
        private static JObject FntPostTables(View[] arrPanel, InterListing[] arrListing, string varTableName, string varFieldValue)
        {
            var jTables = new JObject();
            foreach (View v in arrPanel.Where(v => v != null))
            {
                // Panels post into the request's table name, or "InsertUpdate" when it is null;
                // containers inside may redirect their subtree.
                SubCollectPostData(v, varTableName ?? "InsertUpdate", jTables);
            }
            foreach (InterListing ctrlListing in (arrListing ?? new InterListing[0]).Where(l => l != null))
            {
                string varTable = (ctrlListing as InterContainerControl)?.JsonPostDataTableName;
                // Listing rows go to the listing's own table name, else varFieldValue, else
                // "InsertUpdate_Details"; listings sharing a name append into one array.
                varTable = !string.IsNullOrEmpty(varTable) ? varTable : !string.IsNullOrEmpty(varFieldValue) ? varFieldValue : "InsertUpdate_Details";
                if (jTables[varTable] == null)
                {
                    jTables[varTable] = new JArray();
                }
                // Rows are deep-cloned so the body shares no tokens with the listing.
                foreach (JToken jRow in ctrlListing.ItemSourceJSon ?? new JArray())
                {
                    ((JArray)jTables[varTable]).Add(jRow.DeepClone());
                }
            }
            return jTables;
        }

        /// <summary>
        /// Listings are skipped with their whole subtree, because FntPostTables posts their rows
        /// separately. Each table gets one row object, and a field name met twice in the same table
        /// keeps the value found later in tree order.
        /// </summary>
        private static void SubCollectPostData(Element v, string varTable, JObject jTables)
        {
            if (v is InterListing)
            {
                return;
            }
            // A container's own table name applies to it and everything below, until a deeper
            // container names another.
            string varOwnTable = (v as InterContainerControl)?.JsonPostDataTableName;
            varTable = string.IsNullOrEmpty(varOwnTable) ? varTable : varOwnTable;
            if (v is InterFillControl ctrl && !string.IsNullOrEmpty(ctrl.DatabaseFieldName))
            {
                if (jTables[varTable] == null)
                {
                    jTables[varTable] = new JArray(new JObject());
                }
                jTables[varTable][0][ctrl.DatabaseFieldName] = FntToToken(ctrl.FillControlValue);
            }
            // Walks a snapshot of the logical children.
            foreach (Element el in v.LogicalChildren.ToList())
            {
                SubCollectPostData(el, varTable, jTables);
            }
        }
        #endregion

        #region Offline Data
        /// <summary>Caches rows in OfflineData under varOfflineNm = class.function, replacing the rows with the same key (varFieldValueNumType, else the row's first int...ID column).</summary>
        private static void SubSaveOfflineRows(string varOfflineNm, string varKeyColumn, JArray jRows)
        {
            // Key choice: a first row with properties intRecordCount, intCustID and varName picks
            // intCustID, since intRecordCount does not end in "ID". Only the first row's
            // properties are inspected, and with no key nothing is cached.
            var lstRow = jRows.OfType<JObject>().ToList();
            string varKey = !string.IsNullOrEmpty(varKeyColumn) ? varKeyColumn
                : lstRow.FirstOrDefault()?.Properties().Select(p => p.Name).FirstOrDefault(n => n.StartsWith("int") && n.EndsWith("ID"));
            if (varKey == null)
            {
                return;
            }
            // For each distinct key value, cached rows with this varOfflineNm and key are deleted
            // first, so a refresh replaces rows instead of duplicating them. Non-scalar key values
            // are passed as null.
            foreach (JToken jKey in lstRow.Select(j => j[varKey]).Where(j => j != null).Distinct(new JTokenEqualityComparer()).ToList())
            {
                ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Delete, OfflineTable, null,
                    new ObservableCollection<string> { "varOfflineNm", varKey }, new ObservableCollection<object> { varOfflineNm, (jKey as JValue)?.Value });
            }
            foreach (JObject jRow in lstRow)
            {
                // Works on a copy so the caller's rows keep intRecordCount. The count is dropped
                // because FntOfflineRows recomputes it, and varOfflineNm is added as the lookup
                // tag.
                var jCache = (JObject)jRow.DeepClone();
                jCache.Remove("intRecordCount");
                jCache["varOfflineNm"] = varOfflineNm;
                ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Insert, OfflineTable, jCache.ToString(Formatting.None));
            }
        }

        /// <summary>
        /// Cached rows of class.function that pass the posted controls' offline conditions (IsSQLiteField, OffLineDatabaseFieldName:
        /// conditions on one field are alternatives, fields must all match; a value matches a field containing it), paged by varIntPageNum/varIntRefresh.
        /// </summary>
        private static JArray FntOfflineRows(string varOfflineNm, View[] arrPanel, JObject jBody)
        {
            // Groups the offline conditions by field name. Controls with no value are left out, so
            // an empty search field adds no condition.
            var lstCondition = arrPanel.Where(v => v != null).SelectMany(v => FntFindFillControl(new[] { v }))
                .Where(c => c.IsSQLiteField && !string.IsNullOrEmpty(c.OffLineDatabaseFieldName) && !string.IsNullOrEmpty(c.FillControlValue?.ToString()))
                .GroupBy(c => c.OffLineDatabaseFieldName).ToList();
            // A row passes when, for every field group, at least one control's value is a
            // case-insensitive substring of that field. Values "ab" and "cd" on varCustNm plus
            // "north" on varArea keep rows whose varCustNm contains "ab" or "cd" and whose varArea
            // contains "north". A row missing the field fails that group.
            var lstRow = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, OfflineTable, null,
                    new ObservableCollection<string> { "varOfflineNm" }, new ObservableCollection<object> { varOfflineNm })
                .Select(cls => JObject.Parse(cls.varJsonData))
                .Where(j => lstCondition.All(g => g.Any(c => ((string)j[g.Key] ?? "").IndexOf(c.FillControlValue.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)))
                .ToList();
            // Both come from the request body; FntAt gives 0 when a list is absent.
            int intPage = (int)jBody["varIntPageNum"], intSize = (int)jBody["varIntRefresh"];
            var jResult = new JArray();
            // Page 3 of size 20 skips 40 rows and takes 20; a page or size of 0 returns every
            // matching row.
            foreach (JObject jRow in intPage > 0 && intSize > 0 ? lstRow.Skip((intPage - 1) * intSize).Take(intSize) : lstRow)
            {
                jRow.Remove("varOfflineNm");
                // intRecordCount is the number of matches before paging, as online rows carry it.
                jRow["intRecordCount"] = lstRow.Count;
                jResult.Add(jRow);
            }
            return jResult;
        }
        #endregion

        #region Picture Size
        /// <summary>Pixel size of a PNG or JPEG picture (0 x 0 when unknown).</summary>
        private static Size FntImageSize(byte[] arrByte)
        {
            // PNG: after checking the first two signature bytes, width and height are read as
            // big-endian 32-bit values at offsets 16 and 20, inside the header chunk.
            if (arrByte.Length > 24 && arrByte[0] == 0x89 && arrByte[1] == 'P')
            {
                return new Size((arrByte[16] << 24) | (arrByte[17] << 16) | (arrByte[18] << 8) | arrByte[19], (arrByte[20] << 24) | (arrByte[21] << 16) | (arrByte[22] << 8) | arrByte[23]);
            }
            // JPEG: starting after the start-of-image marker, each step skips a segment's 2 marker
            // bytes plus its big-endian length at i + 2, so a segment of length 16 at i moves to i
            // + 18. The bound i + 9 keeps every read inside the array.
            for (int i = 2; arrByte.Length > 2 && arrByte[0] == 0xFF && arrByte[1] == 0xD8 && i + 9 < arrByte.Length; i += 2 + ((arrByte[i + 2] << 8) | arrByte[i + 3]))
            {
                // Start-of-frame markers C0 to C3 carry the frame size, with height at i + 5 and
                // width at i + 7.
                if (arrByte[i] == 0xFF && arrByte[i + 1] >= 0xC0 && arrByte[i + 1] <= 0xC3)
                {
                    return new Size((arrByte[i + 7] << 8) | arrByte[i + 8], (arrByte[i + 5] << 8) | arrByte[i + 6]);
                }
            }
            // Any other format gives 0 x 0, which SubReSizePictureBoxByUrl treats as unknown.
            return new Size(0, 0);
        }
        #endregion
    }
}
