// Stand-in of the company's GARMENIX web service and of the vendor's (Galrelio) licence service: a small ASP.NET Core program over seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarmenixServer
{
    /// <summary>
    /// Wire format (the client is PeldaVia's ModLibPublic.Web.cs): POST {base}/api/{class}/{function} with a JSON body of the request's
    /// slots by parameter name plus "jTables" (posted rows by table name); POST {base}/api/combo/{table} with varFilter, varDisplayMember,
    /// varValueMember, varOrderBy; GET .../Inv_StockImageTbl/{intInvID}_{n}.jpg. Every API answer is {blnSuccess, varMessage, jResult}.
    /// Requests whose Host is the vendor's (galrelio.example) are the licence service, which always refuses.
    /// </summary>
    public static class ModServer
    {
        #region Variables
        private const string GalrelioHost = "galrelio.example";
        private const string BlankImage = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAD0lEQVR4nGP4jwMwDC0JALoev0Ewkwr8AAAAAElFTkSuQmCC";
        private static readonly object objLock = new object();
        private static readonly Random rndCode = new Random();
        private static JObject jSeed;
        private static readonly DateTime dtToday = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
        private static readonly Dictionary<string, string> TypeDesc = new Dictionary<string, string>
        {
            { "SO", "Sales Order" }, { "DO", "Delivery Order" }, { "CS", "Cash Sales" }, { "DN", "Debit Note" }, { "CN", "Credit Note" },
            { "CR", "Cash Sales Return" }, { "OR", "Official Receipt" }, { "PI", "Purchase Invoice" }, { "PV", "Payment Voucher" }
        };
        private static readonly Dictionary<string, int> ARSign = new Dictionary<string, int> { { "DO", 1 }, { "DN", 1 }, { "CN", -1 }, { "OR", -1 } };
        private static readonly Dictionary<string, int> APSign = new Dictionary<string, int> { { "PI", 1 }, { "PV", -1 } };
        #endregion

        #region Start
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "5080"));
            }
            var app = builder.Build();
            jSeed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            SubPrepareSeed();

            app.Use(async (ctx, next) =>
            {
                var varPath = ctx.Request.Path.Value ?? "";
                if (HttpMethods.IsGet(ctx.Request.Method) && varPath.Contains("/Inv_StockImageTbl/"))
                {
                    ctx.Response.ContentType = "image/png";
                    await ctx.Response.Body.WriteAsync(Convert.FromBase64String(BlankImage));
                    return;
                }
                if (HttpMethods.IsPost(ctx.Request.Method) && varPath.StartsWith("/api/"))
                {
                    var arrPart = varPath.Substring(5).Split('/', 2);
                    var jBody = JObject.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                    var jAnswer = new JObject { { "blnSuccess", true }, { "varMessage", "" } };
                    try
                    {
                        lock (objLock)
                        {
                            var varSecond = arrPart.Length > 1 ? Uri.UnescapeDataString(arrPart[1]) : "";
                            jAnswer["jResult"] = arrPart[0] == "combo" ? FntCombo(ctx.Request.Host.Host, varSecond, jBody)
                                : FntProcess(ctx.Request.Host.Host, Uri.UnescapeDataString(arrPart[0]), varSecond, jBody);
                        }
                    }
                    catch (Exception ex)
                    {
                        jAnswer["blnSuccess"] = false;
                        jAnswer["varMessage"] = ex.Message;
                        jAnswer["jResult"] = new JArray();
                    }
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.WriteAsync(jAnswer.ToString(Formatting.None));
                    return;
                }
                await next();
            });
            app.Run();
        }

        private static void SubPrepareSeed()
        {
            foreach (JObject jTrx in jSeed["transactions"])
            {
                if (jTrx["dtTrxDate"] == null)
                {
                    jTrx["dtTrxDate"] = dtToday.AddDays(-(int)jTrx["intDaysAgo"]);
                }
                SubCompleteTrx(jTrx);
            }
        }

        private static void SubCompleteTrx(JObject jTrx)
        {
            var varType = (string)jTrx["charType"];
            jTrx["varTrxNo"] = varType + "-" + ((int)jTrx["intTrxNo"]).ToString("0000");
            var jCust = FntFind("customers", "intCustID", jTrx["intCustID"]);
            var jSupp = FntFind("suppliers", "intSuppID", jTrx["intSuppID"]);
            if (jCust != null)
            {
                jTrx["varCustNm"] = jTrx["varCustNm"] ?? jCust["varCustNm"];
                jTrx["charRef"] = jTrx["charRef"] ?? jCust["charRef"];
                jTrx["varCustAddr"] = string.Join(", ", new[] { "charShipAddr1", "charShipAddr2", "charShipAddr3", "charShipPostCode", "varShipCity" }
                    .Select(x => (string)jCust[x]).Where(x => !string.IsNullOrEmpty(x)));
            }
            jTrx["charRef"] = jTrx["charRef"] ?? "";
            jTrx["varCustAddr"] = jTrx["varCustAddr"] ?? "";
            if (jSupp != null)
            {
                jTrx["varSuppNm"] = jSupp["varSuppNm"];
            }
            decimal decSub = 0, decGST = 0;
            foreach (JObject jLine in (JArray)jTrx["lines"] ?? new JArray())
            {
                var jItem = FntFind("items", "intInvID", jLine["intInvID"]);
                var decAmt = FntDec(jLine["decOrderQty"]) * FntDec(jLine["decUnitPrice"]);
                jLine["decAmt"] = Math.Round(decAmt, 2);
                jLine["varDesc"] = jLine["varDesc"] ?? jItem?["varDesc"];
                jLine["charItemCodePrint"] = jLine["charItemCodePrint"] ?? jItem?["charItemCode"];
                jLine["varGSTCode"] = FntDec(jLine["decGSTRate"]) > 0 ? "SR" : "ZRL";
                decSub += decAmt;
                decGST += decAmt * FntDec(jLine["decGSTRate"]);
            }
            if (jTrx["lines"] == null)
            {
                decSub = FntDec(jTrx["decAmt"]);
            }
            jTrx["decSubAmt"] = Math.Round(decSub, 2);
            jTrx["decGSTAmt"] = Math.Round(decGST, 2);
            jTrx["decTotalAmt"] = Math.Round(decSub + decGST, 2);
        }
        #endregion

        #region Helpers
        private static string FntStr(JToken j) => j == null || j.Type == JTokenType.Null ? null : j.Type == JTokenType.Date ? ((DateTime)j).ToString("s") : j.ToString();

        private static decimal FntDec(JToken j) => decimal.TryParse(FntStr(j), NumberStyles.Any, CultureInfo.InvariantCulture, out var dec) ? dec : 0;

        private static int FntInt(JToken j) => (int)FntDec(j);

        private static DateTime? FntDate(JToken j)
        {
            if (j != null && j.Type == JTokenType.Date)
            {
                return DateTime.SpecifyKind(((DateTime)j).Date, DateTimeKind.Unspecified);
            }
            return DateTime.TryParse(FntStr(j), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt)
                ? DateTime.SpecifyKind(dt.Date, DateTimeKind.Unspecified) : (DateTime?)null;
        }

        private static bool FntSame(JToken a, JToken b) => string.Equals(FntStr(a), FntStr(b), StringComparison.OrdinalIgnoreCase);

        private static bool FntLike(JToken jValue, string varKey) =>
            string.IsNullOrEmpty(varKey) || varKey == "%" || (FntStr(jValue) ?? "").IndexOf(varKey.Trim('%'), StringComparison.OrdinalIgnoreCase) >= 0;

        private static IEnumerable<JObject> FntList(string varName) => ((JArray)jSeed[varName]).Cast<JObject>();

        private static JObject FntFind(string varName, string varKey, JToken jValue) =>
            jValue == null ? null : FntList(varName).FirstOrDefault(x => FntSame(x[varKey], jValue));

        private static JArray FntTableRows(string varTable) => (JArray)jSeed["tables"][varTable]?["rows"] ?? new JArray();

        private static JToken FntTableValue(string varTable, string varKey, JToken jValue, string varField) =>
            FntTableRows(varTable).FirstOrDefault(x => FntSame(x[varKey], jValue))?[varField];

        private static string[] FntAny(JObject jBody) => (FntStr(jBody["varLoginID"]) ?? "").Split(',');

        private static JArray FntPostedRows(JObject jBody, string varTable) => (JArray)jBody["jTables"]?[varTable] ?? new JArray();

        /// <summary>The first posted value of a field, in any posted table (case-insensitive name).</summary>
        private static JToken FntPosted(JObject jBody, string varField)
        {
            foreach (var jTable in ((JObject)jBody["jTables"] ?? new JObject()).Properties())
            {
                foreach (var jRow in jTable.Value.OfType<JObject>())
                {
                    var jValue = jRow.GetValue(varField, StringComparison.OrdinalIgnoreCase);
                    if (jValue != null && jValue.Type != JTokenType.Null)
                    {
                        return jValue;
                    }
                }
            }
            return null;
        }

        private static JObject FntUser(string varUserID, string varPassword) =>
            FntList("users").FirstOrDefault(x => (FntSame(x["charUserID"], varUserID) || FntSame(x["charEmail"], varUserID)) && (string)x["charPassword"] == varPassword);

        private static JObject FntUserRow(JObject jUser)
        {
            var jRow = (JObject)jUser.DeepClone();
            foreach (var varField in new[] { "charPassword", "arrAccessRight", "varResetPasswordToken", "blnResetVerified" })
            {
                jRow.Remove(varField);
            }
            jRow["varStateNm"] = FntTableValue("Adm_StateTbl", "intStateID", jUser["intStateID"], "varStateNm");
            jRow["varCountryNm"] = FntTableValue("Adm_CountryTbl", "intCountryID", jUser["intCountryID"], "varCountryNm");
            return jRow;
        }

        private static bool FntHasRight(JObject jUser, string varKey) =>
            jUser != null && ((JArray)jUser["arrAccessRight"]).Any(x => (string)x == "*" || (string)x == varKey);

        private static JObject FntRequireUser(JObject jBody)
        {
            return FntUser(FntStr(jBody["varCharUserID"]), FntStr(jBody["varCharPassword"])) ?? throw new Exception("Invalid User ID or Password!");
        }

        private static int FntNextNo(IEnumerable<JObject> lst, string varKey) => lst.Select(x => FntInt(x[varKey])).DefaultIfEmpty(0).Max() + 1;

        private static string FntEncode(JToken jValue) =>
            new string(FntDec(jValue).ToString("0.00", CultureInfo.InvariantCulture).Select(c => char.IsDigit(c) ? "GARMENTXIS"[c - '0'] : c).ToArray());

        /// <summary>Keeps the asked columns (case-insensitive, under their stored names) and the paging columns.</summary>
        private static JArray FntShape(JArray jRows, JObject jBody)
        {
            var intPage = FntInt(jBody["varIntPageNum"]);
            var intSize = FntInt(jBody["varIntRefresh"]);
            var arrColumn = (FntStr(jBody["varTableAlias"]) ?? "").Split(',').Select(x => x.Trim()).Where(x => x != "").ToArray();
            var intTotal = jRows.Count;
            IEnumerable<JToken> lst = jRows;
            if (intPage > 0 && intSize > 0)
            {
                lst = lst.Skip((intPage - 1) * intSize).Take(intSize);
            }
            var jResult = new JArray();
            foreach (JObject jRow in lst)
            {
                var jOut = arrColumn.Length == 0 ? (JObject)jRow.DeepClone() : new JObject();
                foreach (var varColumn in arrColumn)
                {
                    var jProp = jRow.Properties().FirstOrDefault(x => string.Equals(x.Name, varColumn, StringComparison.OrdinalIgnoreCase));
                    if (jProp != null)
                    {
                        jOut[jProp.Name] = jProp.Value.DeepClone();
                    }
                }
                if ((intPage > 0 && intSize > 0) || arrColumn.Contains("intRecordCount"))
                {
                    jOut["intRecordCount"] = intTotal;
                }
                jResult.Add(jOut);
            }
            return jResult;
        }
        #endregion

        #region Dispatch
        private static JArray FntProcess(string varHost, string varClassNm, string varSubMethodNm, JObject jBody)
        {
            if (string.Equals(varHost, GalrelioHost, StringComparison.OrdinalIgnoreCase))
            {
                return FntLicence(varClassNm, varSubMethodNm);
            }
            var jRows = FntGarmenix(varClassNm, varSubMethodNm, jBody);
            return FntShape(jRows, jBody);
        }

        /// <summary>The vendor's licence service: this stand-in knows no device and registers none.</summary>
        private static JArray FntLicence(string varClassNm, string varSubMethodNm)
        {
            switch (varClassNm + "." + varSubMethodNm)
            {
                case "MeteorLibrary.clsDeviceLicense.FntIsDeviceExists":
                case "MeteorLibrary.clsDeviceLicense.FntIsDeviceApproved":
                    return new JArray(new JObject { { "objValue", false } });
                case "MeteorLibrary.clsDeviceLicense.SubByDeviceIDSelect":
                    return new JArray();
                case "MeteorLibrary.clsDeviceLicense.FntSave":
                    throw new Exception("Device registration is closed on this server. Please contact Galrelio to activate your device.");
                default:
                    throw new Exception($"Function {varClassNm}.{varSubMethodNm} is not available on the licence server.");
            }
        }

        private static JArray FntCombo(string varHost, string varTable, JObject jBody)
        {
            var jTable = (JObject)jSeed["tables"][varTable];
            if (jTable == null || (string.Equals(varHost, GalrelioHost, StringComparison.OrdinalIgnoreCase) && varTable != "Adm_CompanyWebServiceTbl"))
            {
                throw new Exception($"Table {varTable} is not available.");
            }
            IEnumerable<JObject> lst = ((JArray)jTable["rows"]).Cast<JObject>();
            var varFilter = FntStr(jBody["varFilter"]);
            if (!string.IsNullOrWhiteSpace(varFilter))
            {
                var arrFilter = varFilter.Split('=', 2);
                lst = lst.Where(x => FntSame(x[arrFilter[0].Trim()], arrFilter[1].Trim().Trim('\'')));
            }
            var varValueMember = string.IsNullOrEmpty(FntStr(jBody["varValueMember"])) ? (string)jTable["varValueMember"] : FntStr(jBody["varValueMember"]);
            var varOrderBy = FntStr(jBody["varOrderBy"]);
            if (!string.IsNullOrEmpty(varOrderBy))
            {
                lst = lst.OrderBy(x => FntStr(x[varOrderBy]));
            }
            var arrExtra = (FntStr(jBody["varDisplayMember"]) ?? "").Split('\\', ',').Where(x => x != "").ToArray();
            var jResult = new JArray();
            foreach (var jRow in lst)
            {
                var jOut = new JObject { { "lngValueMember", jRow[varValueMember] }, { "strDisplayMember", jRow[(string)jTable["varDisplayMember"]] } };
                foreach (var varExtra in arrExtra)
                {
                    jOut[varExtra] = jRow[varExtra];
                }
                jResult.Add(jOut);
            }
            return jResult;
        }

        private static JArray FntGarmenix(string varClassNm, string varSubMethodNm, JObject jBody)
        {
            var arrAny = FntAny(jBody);
            switch (varClassNm + "." + varSubMethodNm)
            {
                case "MeteorGeneral.clsMasUser.SubForEmailPwdLoginSelect":
                case "MeteorLibrary.clsUser.SubUserByIDAndPasswordSelect":
                    var jUser = FntUser(FntStr(FntPosted(jBody, "charUserID") ?? FntPosted(jBody, "charEmail")), FntStr(FntPosted(jBody, "charPassword")))
                        ?? throw new Exception("Invalid User ID or Password!");
                    return new JArray(FntUserRow(jUser));
                case "MeteorLibrary.clsObjectMaster.SubAllAccessRightKeySelect":
                    jUser = FntRequireUser(jBody);
                    return new JArray(jSeed["accessRightKeys"].Select(x => new JObject { { "varKeys", x }, { "blnHaveAR", FntHasRight(jUser, (string)x) } }));
                case "MeteorLibrary.clsLanguage.SubSearchSelect":
                    return new JArray(FntTableRows("Adm_LanguageTbl").Select(x => x.DeepClone()));
                case "MeteorGeneral.clsMasCtrl.SubSearchSelect":
                    return new JArray(FntList("controlKeys").Where(x => FntLike(x["varKeys"], FntStr(jBody["varIntDepartment"]))).Select(x => x.DeepClone()));
                case "MeteorGeneral.clsMasUser.Notification.FntSave":
                    var jNotification = (JObject)FntPostedRows(jBody, "InsertUpdate_Notification").FirstOrDefault()?.DeepClone() ?? new JObject();
                    jNotification["intUserNotificationID"] = FntNextNo(FntList("notifications"), "intUserNotificationID");
                    ((JArray)jSeed["notifications"]).Add(jNotification);
                    return new JArray(new JObject { { "intUserNotificationID", jNotification["intUserNotificationID"] } });
                case "MeteorGeneral.clsTheme.SubSearchSelect":
                    return new JArray(FntList("themes").Select(x => x.DeepClone()));
                case "MeteorGeneral.clsTheme.Details.SubSearchSelect":
                    return new JArray(FntList("themeDetails").Select(x => x.DeepClone()));
                case "MeteorGeneral.clsTheme.Details.SubThemeDetailsComponentsUpdate":
                    var jPosted = (JObject)FntPostedRows(jBody, "InsertUpdate_Details").FirstOrDefault() ?? new JObject();
                    var jDetail = FntFind("themeDetails", "intThemeDetailsID", jPosted["intThemeDetailsID"]) ?? throw new Exception("Theme component not found!");
                    jDetail["varOverridedValue"] = jPosted["varOverridedValue"];
                    return new JArray(new JObject { { "intThemeDetailsID", jDetail["intThemeDetailsID"] } });
                case "MeteorGeneral.clsMasUser.SubForgotMobilePassword":
                    var varEmail = string.IsNullOrEmpty(arrAny[0]) ? FntStr(FntPosted(jBody, "charEmail")) : arrAny[0];
                    jUser = FntFind("users", "charEmail", varEmail) ?? throw new Exception("This email address is not registered!");
                    jUser["varResetPasswordToken"] = rndCode.Next(0, 1000000).ToString("000000");
                    jUser["blnResetVerified"] = false;
                    Console.WriteLine($"MAIL to {varEmail}: your GARMENIX verification code is {jUser["varResetPasswordToken"]}");
                    return new JArray(new JObject { { "intUserID", jUser["intUserID"] }, { "charEmail", jUser["charEmail"] } });
                case "MeteorGeneral.clsMasUser.SubMobileCodeVerification":
                    jUser = FntFind("users", "intUserID", arrAny[0]);
                    if (jUser == null || jUser["varResetPasswordToken"] == null || (string)jUser["varResetPasswordToken"] != (arrAny.Length > 1 ? arrAny[1] : null))
                    {
                        throw new Exception("Invalid verification code");
                    }
                    jUser["blnResetVerified"] = true;
                    return new JArray();
                case "MeteorGeneral.clsMasUser.SubResetPasswordUpdateSelect":
                    jUser = FntFind("users", "intUserID", FntPosted(jBody, "intUserIDChangePassword"));
                    if (jUser == null || jUser["blnResetVerified"]?.Value<bool>() != true)
                    {
                        throw new Exception("Please verify your email first!");
                    }
                    jUser["charPassword"] = FntPosted(jBody, "charPassword");
                    jUser.Remove("varResetPasswordToken");
                    jUser.Remove("blnResetVerified");
                    return new JArray();
                case "MeteorGeneral.clsMasUser.SubForRegisterSave":
                    var jNew = (JObject)FntPostedRows(jBody, "InsertUpdate").FirstOrDefault()?.DeepClone() ?? new JObject();
                    if (string.IsNullOrEmpty(FntStr(jNew["charEmail"])) || FntFind("users", "charEmail", jNew["charEmail"]) != null)
                    {
                        throw new Exception("This email address is already registered!");
                    }
                    if (FntStr(jNew["charPassword"]) != FntStr(jNew["charPasswordCfm"]))
                    {
                        throw new Exception("Password and confirm password do not match!");
                    }
                    jNew.Remove("charPasswordCfm");
                    jNew["intUserID"] = FntNextNo(FntList("users"), "intUserID");
                    jNew["charUserID"] = jNew["charEmail"];
                    jNew["varUserType"] = "Member";
                    jNew["varStatus"] = "Active";
                    jNew["arrAccessRight"] = new JArray();
                    ((JArray)jSeed["users"]).Add(jNew);
                    return new JArray();
                case "MeteorGeneral.clsCMSContent.SubForGenerateHTMLSelect":
                    return new JArray(FntList("cmsContents").Where(x => FntSame(x["intCMSCntID"], FntPosted(jBody, "intCMSCntID"))).Select(x => x.DeepClone()));
                case "MeteorGeneral.clsMasUser.SubForPersonalInfoUpdate":
                    jUser = FntFind("users", "intUserID", string.IsNullOrEmpty(arrAny[0]) ? FntPosted(jBody, "intUserID") : arrAny[0]) ?? throw new Exception("User not found!");
                    foreach (var varField in new[] { "varUserNm", "charGender", "charMobilePhone", "varAddr1", "varAddr2", "varAddr3", "charPostCode", "varCity", "intStateID", "intCountryID" })
                    {
                        var jValue = FntPosted(jBody, varField);
                        if (jValue != null)
                        {
                            jUser[varField] = jValue;
                        }
                    }
                    return new JArray();
                case "MeteorGeneral.clsMasUser.SubForUserPasswordUpdate":
                    jUser = FntFind("users", "intUserID", arrAny[0]) ?? throw new Exception("User not found!");
                    jUser["charPassword"] = arrAny.Length > 1 ? arrAny[1] : throw new Exception("New password is missing!");
                    return new JArray();
                case "MeteorLibrary.clsCom.SubSearchByIDSelect":
                    return new JArray(jSeed["company"].DeepClone());
                case "MeteorGeneral.clsDynRep.SubDirectRetrieveData":
                    return FntSalesReport(arrAny[0].Contains("Month"), FntDate(FntPosted(jBody, "dtDate")) ?? dtToday);
                case "MeteorClass.clsDED.SubSearchDEForAllModuleSelect":
                    return new JArray(FntList("dedAccounts").Where(x => FntSame(x["charModule"], arrAny[0])).Select(x => x.DeepClone()));
                case "GARMENIXClass.clsCustMas.SubSearchByIDSelect":
                    return FntPartyByID("customers", "intCustID", jBody);
                case "GARMENIXClass.clsSuppMaster.SubSearchByIDSelect":
                    return FntPartyByID("suppliers", "intSuppID", jBody);
                case "GARMENIXClass.clsCustAgingSumm.SubSearchSelect":
                    return FntAging(true, jBody);
                case "GARMENIXClass.clsSuppAgingSumm.SubSearchSelect":
                    return FntAging(false, jBody);
                case "GARMENIXClass.clsCustLedger.SubSearchSelect":
                    return FntLedger(true, jBody);
                case "GARMENIXClass.clsSuppLedger.SubSearchSelect":
                    return FntLedger(false, jBody);
                case "GARMENIXClass.clsInvMaster.SubInventorySelect":
                    return FntInventory(jBody);
                case "GARMENIXClass.clsInvMaster.SubSearchForMoreInfoByIDSelect":
                    var jItem = FntFind("items", "intInvID", string.IsNullOrEmpty(arrAny[0]) ? FntPosted(jBody, "intInvID") : arrAny[0]);
                    return jItem == null ? new JArray() : new JArray(FntItemRow(jItem));
                case "GARMENIXClass.clsInvMaster.FntRetrieveMonthlySales":
                    return FntMonthlyQty(FntPosted(jBody, "intInvID"), "DO", "CS");
                case "GARMENIXClass.clsInvMaster.FntRetrieveMonthlyPurchase":
                    return FntMonthlyQty(FntPosted(jBody, "intInvID"), "PI");
                case "GARMENIXClass.clsPOBasket.FntSave":
                    var jBasket = (JObject)FntPostedRows(jBody, "InsertUpdate").FirstOrDefault()?.DeepClone() ?? throw new Exception("Nothing to save!");
                    jBasket["intPOBasketNo"] = FntNextNo(FntList("poBaskets"), "intPOBasketNo");
                    jBasket["varCreatedBy"] = jBody["varCharUserID"];
                    ((JArray)jSeed["poBaskets"]).Add(jBasket);
                    return new JArray(new JObject { { "intPOBasketNo", jBasket["intPOBasketNo"] } });
            }
            switch (varClassNm)
            {
                case "GARMENIXClass.clsCustMas":
                    return FntPartyListing("customers", "varCustNm", "charCustType", jBody);
                case "GARMENIXClass.clsSuppMaster":
                    return FntPartyListing("suppliers", "varSuppNm", "charSuppType", jBody);
                case "GARMENIXClass.clsSalHistory":
                case "GARMENIXClass.clsPurHistory":
                case "GARMENIXClass.clsStockLedger":
                    return FntHistory(varClassNm.Substring(14), jBody);
                case "GARMENIXClass.clsSO":
                case "GARMENIXClass.clsDO":
                case "GARMENIXClass.clsCS":
                    return FntTransaction(varClassNm.Substring(17).ToUpper(), varSubMethodNm, jBody);
            }
            throw new Exception($"Function {varClassNm}.{varSubMethodNm} is not available.");
        }
        #endregion

        #region Customers, suppliers, ledgers
        private static JObject FntPartyRow(JObject jParty)
        {
            var jRow = (JObject)jParty.DeepClone();
            jRow["varPayTerm"] = FntTableValue("Adm_PayTermTbl", "intPayTermID", jParty["intPayTermID"], "varPayTerm");
            jRow["varAdtnPayTermID"] = FntTableValue("Adm_PayTermTbl", "intPayTermID", jParty["intAdtnPayTermID"], "varPayTerm");
            jRow["intPayTermID"] = FntTableValue("Adm_PayTermTbl", "intPayTermID", jParty["intPayTermID"], "intDays"); // the info pages show it as "n Day(s)"
            return jRow;
        }

        private static JArray FntPartyByID(string varList, string varKey, JObject jBody)
        {
            var varID = FntAny(jBody)[0];
            var jParty = FntFind(varList, varKey, string.IsNullOrEmpty(varID) ? FntPosted(jBody, varKey) : varID);
            return jParty == null ? new JArray() : new JArray(FntPartyRow(jParty));
        }

        /// <summary>Search key (slot 14) on name or reference; blnIncludeAR / blnIncludeCS select the credit (CR) and cash (CS) types.</summary>
        private static JArray FntPartyListing(string varList, string varNameField, string varTypeField, JObject jBody)
        {
            var varKey = FntStr(jBody["varIntDepartment"]);
            var jIncludeAR = FntPosted(jBody, "blnIncludeAR");
            var jIncludeCS = FntPosted(jBody, "blnIncludeCS");
            return new JArray(FntList(varList)
                .Where(x => FntLike(x[varNameField], varKey) || FntLike(x["charRef"], varKey))
                .Where(x => jIncludeAR == null || (string)x[varTypeField] != "CR" || FntSame(jIncludeAR, "true"))
                .Where(x => jIncludeCS == null || (string)x[varTypeField] != "CS" || FntSame(jIncludeCS, "true"))
                .OrderBy(x => (string)x[varNameField]).Select(FntPartyRow));
        }

        private static IEnumerable<JObject> FntLedgerEntries(bool blnCustomer, JToken jID)
        {
            var dicSign = blnCustomer ? ARSign : APSign;
            return FntList("transactions").Where(x => dicSign.ContainsKey((string)x["charType"]) && FntSame(x[blnCustomer ? "intCustID" : "intSuppID"], jID))
                .OrderBy(x => (DateTime)x["dtTrxDate"]).ThenBy(x => (string)x["varTrxNo"]);
        }

        private static decimal FntSigned(JObject jTrx) => (ARSign.TryGetValue((string)jTrx["charType"], out var i) ? i : APSign[(string)jTrx["charType"]]) * FntDec(jTrx["decTotalAmt"]);

        private static JArray FntLedger(bool blnCustomer, JObject jBody)
        {
            var jID = FntPosted(jBody, blnCustomer ? "intCustID" : "intSuppID");
            var dtFrom = FntDate(FntPosted(jBody, "dtTrxDateFrom")) ?? DateTime.MinValue;
            var dtTo = FntDate(FntPosted(jBody, "dtTrxDateTo")) ?? DateTime.MaxValue;
            var lst = FntLedgerEntries(blnCustomer, jID).ToList();
            var decBalance = lst.Where(x => (DateTime)x["dtTrxDate"] < dtFrom).Sum(FntSigned);
            var jResult = new JArray();
            if (dtFrom != DateTime.MinValue)
            {
                jResult.Add(new JObject { { "varTypeDesc", "Balance B/F" }, { "varTrxNo", "" }, { "dtTrxDate", dtFrom }, { "decLedgerAmt", decBalance }, { "decBalanceAmt", decBalance }, { "intRefNo", 0 } });
            }
            foreach (var jTrx in lst.Where(x => (DateTime)x["dtTrxDate"] >= dtFrom && (DateTime)x["dtTrxDate"] < dtTo))
            {
                decBalance += FntSigned(jTrx);
                jResult.Add(new JObject { { "varTypeDesc", TypeDesc[(string)jTrx["charType"]] }, { "varTrxNo", jTrx["varTrxNo"] }, { "dtTrxDate", jTrx["dtTrxDate"] },
                    { "decLedgerAmt", FntSigned(jTrx) }, { "decBalanceAmt", decBalance }, { "intRefNo", jTrx["intTrxNo"] } });
            }
            return jResult;
        }

        /// <summary>Outstanding documents as at the period's last day, credits settling the oldest first, by calendar months of age.</summary>
        private static JArray FntAging(bool blnCustomer, JObject jBody)
        {
            var varKey = blnCustomer ? "intCustID" : "intSuppID";
            var jID = FntPosted(jBody, varKey);
            var jParty = FntFind(blnCustomer ? "customers" : "suppliers", varKey, jID);
            var dtTo = FntDate(FntPosted(jBody, "dtTrxDateTo")) ?? dtToday;
            var dtAsAt = dtTo.AddDays(-1);
            var lst = FntLedgerEntries(blnCustomer, jID).Where(x => (DateTime)x["dtTrxDate"] < dtTo).ToList();
            var decCredit = -lst.Where(x => FntSigned(x) < 0).Sum(FntSigned);
            var arrBucket = new[] { "Current", "1 Month", "2 Months", "3 Months", "4 Months & Above" };
            var arrAmount = new decimal[arrBucket.Length];
            foreach (var jTrx in lst.Where(x => FntSigned(x) > 0))
            {
                var decOpen = FntSigned(jTrx) - Math.Min(decCredit, FntSigned(jTrx));
                decCredit -= FntSigned(jTrx) - decOpen;
                var dtTrx = (DateTime)jTrx["dtTrxDate"];
                arrAmount[Math.Min(Math.Max((dtAsAt.Year - dtTrx.Year) * 12 + dtAsAt.Month - dtTrx.Month, 0), arrBucket.Length - 1)] += decOpen;
            }
            arrAmount[0] -= decCredit;
            var jRow = new JObject { { varKey, jID } };
            if (blnCustomer)
            {
                jRow["varCustNm"] = jParty?["varCustNm"];
            }
            for (var i = 0; i < arrBucket.Length; i++)
            {
                jRow[arrBucket[i]] = arrAmount[i];
            }
            jRow["Total"] = arrAmount.Sum();
            return new JArray(jRow);
        }
        #endregion

        #region Inventory
        private static JObject FntItemRow(JObject jItem)
        {
            var jRow = (JObject)jItem.DeepClone();
            jRow["decSalGSTRate"] = FntTableValue("Adm_GSTGroupTbl", "intGSTGrpID", jItem["intSalGSTGrpID"], "decGSTRate");
            jRow["varBrandDesc"] = jItem["varBrandNm"];
            jRow["varGrpDesc"] = jItem["varGrpNm"];
            jRow["charCost"] = FntEncode(jItem["decCost"]);
            for (var i = 1; i <= 5; i++)
            {
                jRow["varSellingPrice" + i] = jItem["decSP" + i];
                jRow["varEncSP" + i] = FntEncode(jItem["decSP" + i]);
            }
            jRow["decONSOOrder"] = FntLines(jItem["intInvID"], "SO").Sum(x => FntDec(x.jLine["decOrderQty"]));
            return jRow;
        }

        private static JArray FntInventory(JObject jBody)
        {
            IEnumerable<JObject> lst = FntList("items");
            foreach (var varField in new[] { "charItemCode", "varDesc", "varModel", "varBrandNm", "varGrpNm", "charItemTypeCode" })
            {
                var varKey = FntStr(FntPosted(jBody, varField));
                if (string.IsNullOrWhiteSpace(varKey))
                {
                    continue;
                }
                var varLong = varField == "varDesc" && FntSame(FntPosted(jBody, "blnUseLongDesc"), "true") ? "varLongDesc"
                    : varField == "varModel" && FntSame(FntPosted(jBody, "blnUseLongModel"), "true") ? "varLongModel" : varField;
                lst = varField == "charItemCode" && lst.Any(x => FntSame(x[varField], varKey))
                    ? lst.Where(x => FntSame(x[varField], varKey)).ToList()
                    : lst.Where(x => FntLike(x[varField], varKey) || FntLike(x[varLong], varKey)).ToList();
            }
            return new JArray(lst.OrderBy(x => (string)x["charItemCode"]).Select(FntItemRow));
        }

        private static IEnumerable<(JObject jTrx, JObject jLine)> FntLines(JToken jInvID, params string[] arrType) =>
            FntList("transactions").Where(x => arrType.Contains((string)x["charType"]) && x["lines"] != null)
                .SelectMany(x => x["lines"].Cast<JObject>().Where(l => FntSame(l["intInvID"], jInvID)).Select(l => (x, l)));

        /// <summary>Row 0 is the 12 months' total; rows 1..12 are this month (intMthIndex 0) and the 11 before.</summary>
        private static JArray FntMonthlyQty(JToken jInvID, params string[] arrType)
        {
            var lst = FntLines(jInvID, arrType).ToList();
            var dtMonth = new DateTime(dtToday.Year, dtToday.Month, 1);
            var jResult = new JArray(new JObject { { "intMthIndex", -1 }, { "decTotalQty", lst.Where(x => (DateTime)x.jTrx["dtTrxDate"] >= dtMonth.AddMonths(-11)).Sum(x => FntDec(x.jLine["decOrderQty"])) } });
            for (var i = 0; i < 12; i++)
            {
                var dtFrom = dtMonth.AddMonths(-i);
                jResult.Add(new JObject { { "intMthIndex", i }, { "decTotalQty", lst.Where(x => (DateTime)x.jTrx["dtTrxDate"] >= dtFrom && (DateTime)x.jTrx["dtTrxDate"] < dtFrom.AddMonths(1)).Sum(x => FntDec(x.jLine["decOrderQty"])) } });
            }
            return jResult;
        }

        /// <summary>Sales / purchase history and stock ledger of one item, newest first, over the posted period.</summary>
        private static JArray FntHistory(string varKind, JObject jBody)
        {
            var jInvID = FntPosted(jBody, "intInvID");
            var dtFrom = FntDate(FntPosted(jBody, "dtTrxDateFrom")) ?? DateTime.MinValue;
            var dtTo = FntDate(FntPosted(jBody, "dtTrxDateTo")) ?? DateTime.MaxValue;
            var jCustID = FntPosted(jBody, "intCustID");
            var arrType = varKind == "clsSalHistory" ? new[] { "SO", "DO", "CS" } : varKind == "clsPurHistory" ? new[] { "PI" } : new[] { "PI", "DO", "CS" };
            var lst = FntLines(jInvID, arrType).OrderBy(x => (DateTime)x.jTrx["dtTrxDate"]).ThenBy(x => (string)x.jTrx["varTrxNo"]).ToList();
            var jItem = FntFind("items", "intInvID", jInvID);
            var decBalance = FntDec(jItem?["decQtyOnHand"]) - lst.Sum(x => ((string)x.jTrx["charType"] == "PI" ? 1 : -1) * FntDec(x.jLine["decOrderQty"]));
            var jResult = new JArray();
            foreach (var (jTrx, jLine) in lst)
            {
                var decQty = ((string)jTrx["charType"] == "PI" || varKind != "clsStockLedger" ? 1 : -1) * FntDec(jLine["decOrderQty"]);
                decBalance += decQty;
                var dtTrx = (DateTime)jTrx["dtTrxDate"];
                if (dtTrx < dtFrom || dtTrx > dtTo || (jCustID != null && FntInt(jCustID) > 0 && !FntSame(jTrx["intCustID"], jCustID)))
                {
                    continue;
                }
                jResult.Insert(0, new JObject { { "intCustID", jTrx["intCustID"] }, { "intSuppID", jTrx["intSuppID"] },
                    { "varCustNm", jTrx["varCustNm"] ?? jTrx["varSuppNm"] }, { "varSuppNm", jTrx["varSuppNm"] }, { "dtTrxDate", dtTrx },
                    { "varTrxType", jTrx["charType"] }, { "charType", jTrx["charType"] }, { "varTrxNo", jTrx["varTrxNo"] },
                    { "decUnitPrice", jLine["decUnitPrice"] }, { "decOrderQty", decQty }, { "decSPCalcBalanceQty", decBalance } });
            }
            return jResult;
        }
        #endregion

        #region Transactions and reports
        private static readonly Dictionary<string, string[]> TrxFields = new Dictionary<string, string[]>
        {
            // number, date, amount, amount after GST
            { "SO", new[] { "intSONo", "dtSODate", "decSOTrxAmt", "decSOAfterCalcAmt" } },
            { "DO", new[] { "intDONo", "dtCustDODate", "decDOTrxAmt", "decDOAfterCalcAmt" } },
            { "CS", new[] { "intCSNo", "dtTransactionDate", "decTotalAmt", "decAfterCalcAmt" } }
        };

        private static JObject FntTrxRow(JObject jTrx)
        {
            var arrField = TrxFields[(string)jTrx["charType"]];
            var jRow = (JObject)jTrx.DeepClone();
            jRow.Remove("lines");
            jRow[arrField[0]] = jTrx["intTrxNo"];
            jRow[arrField[1]] = jTrx["dtTrxDate"];
            jRow[arrField[3]] = jTrx["decTotalAmt"];
            jRow[arrField[2]] = jTrx["decSubAmt"];
            jRow["charDisplayStatus"] = jTrx["charDisplayStatus"] ?? "Open";
            return jRow;
        }

        private static JArray FntTransaction(string varType, string varSubMethodNm, JObject jBody)
        {
            var arrAny = FntAny(jBody);
            switch (varSubMethodNm)
            {
                case "SubCustomizeClassValidation":
                    if (!FntHasRight(FntRequireUser(jBody), "char" + varType))
                    {
                        throw new Exception("You have no access right to save this transaction!");
                    }
                    if (varType != "CS" && FntInt(FntPostedRows(jBody, "InsertUpdate").FirstOrDefault()?["intCustID"]) <= 0)
                    {
                        throw new Exception("Please select a customer!");
                    }
                    if (!FntPostedRows(jBody, "InsertUpdate_Details").Any(x => FntDec(x["decOrderQty"]) > 0))
                    {
                        throw new Exception("Please add at least one item!");
                    }
                    return new JArray();
                case "FntSave":
                    var jUser = FntRequireUser(jBody);
                    var jHeader = (JObject)FntPostedRows(jBody, "InsertUpdate").FirstOrDefault()?.DeepClone() ?? throw new Exception("Nothing to save!");
                    var lstTrx = FntList("transactions").Where(x => (string)x["charType"] == varType);
                    var jTrx = new JObject { { "charType", varType }, { "intTrxNo", FntNextNo(lstTrx, "intTrxNo") },
                        { "dtTrxDate", FntDate(jHeader[TrxFields[varType][1]]) ?? dtToday }, { "varCreatedBy", jUser["charUserID"] } };
                    foreach (var jProp in jHeader.Properties().Where(x => !x.Name.StartsWith("dec") && x.Name != TrxFields[varType][0] && x.Name != TrxFields[varType][1]))
                    {
                        jTrx[jProp.Name] = jProp.Value;
                    }
                    if (FntInt(jTrx["intCustID"]) <= 0)
                    {
                        jTrx.Remove("intCustID");
                    }
                    jTrx["lines"] = new JArray(FntPostedRows(jBody, "InsertUpdate_Details").Where(x => FntDec(x["decOrderQty"]) > 0).Select(x => x.DeepClone()));
                    SubCompleteTrx(jTrx);
                    ((JArray)jSeed["transactions"]).Add(jTrx);
                    foreach (JObject jLine in jTrx["lines"])
                    {
                        var jItem = FntFind("items", "intInvID", jLine["intInvID"]);
                        if (jItem != null && varType != "SO")
                        {
                            jItem["decQtyOnHand"] = FntDec(jItem["decQtyOnHand"]) - FntDec(jLine["decOrderQty"]);
                        }
                    }
                    return new JArray(new JObject { { "varTrxNo", jTrx["varTrxNo"] }, { TrxFields[varType][0], jTrx["intTrxNo"] } });
                case "Details.SubSearchByIDSelect":
                    var jFound = FntList("transactions").FirstOrDefault(x => (string)x["charType"] == varType && FntSame(x["intTrxNo"], arrAny[0]));
                    return jFound == null ? new JArray() : new JArray(jFound["lines"].Select(x => x.DeepClone()));
                default:
                    var varKey = FntStr(jBody["varIntDepartment"]);
                    return new JArray(FntList("transactions").Where(x => (string)x["charType"] == varType)
                        .Where(x => FntLike(x["varTrxNo"], varKey) || FntLike(x["varCustNm"], varKey))
                        .OrderByDescending(x => (DateTime)x["dtTrxDate"]).ThenByDescending(x => FntInt(x["intTrxNo"])).Select(FntTrxRow));
            }
        }

        /// <summary>Sales of a year by month (monthly) or of a month by day (daily), from the stored transactions.</summary>
        private static JArray FntSalesReport(bool blnMonthly, DateTime dtDate)
        {
            var dicColumn = new Dictionary<string, string> { { "DO", "decARAmt" }, { "DN", "decARDNAmt" }, { "CN", "decARCNAmt" }, { "CS", "decCSAmt" }, { "CR", "decCSReturnAmt" } };
            var dtStart = blnMonthly ? new DateTime(dtDate.Year, 1, 1) : new DateTime(dtDate.Year, dtDate.Month, 1);
            var dtEnd = blnMonthly ? dtStart.AddYears(1) : dtStart.AddMonths(1);
            var jResult = new JArray();
            foreach (var grp in FntList("transactions").Where(x => dicColumn.ContainsKey((string)x["charType"]) && (DateTime)x["dtTrxDate"] >= dtStart && (DateTime)x["dtTrxDate"] < dtEnd)
                .GroupBy(x => blnMonthly ? new DateTime(((DateTime)x["dtTrxDate"]).Year, ((DateTime)x["dtTrxDate"]).Month, 1) : (DateTime)x["dtTrxDate"]).OrderBy(x => x.Key))
            {
                var jRow = new JObject { { "dtDate", grp.Key } };
                foreach (var varColumn in dicColumn.Values)
                {
                    jRow[varColumn] = grp.Where(x => dicColumn[(string)x["charType"]] == varColumn).Sum(x => FntDec(x["decTotalAmt"]));
                }
                jRow["decTotalAmt"] = FntDec(jRow["decARAmt"]) + FntDec(jRow["decARDNAmt"]) + FntDec(jRow["decCSAmt"]) - FntDec(jRow["decARCNAmt"]) - FntDec(jRow["decCSReturnAmt"]);
                jResult.Add(jRow);
            }
            return jResult;
        }
        #endregion
    }
}
