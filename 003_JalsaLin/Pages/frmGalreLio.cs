/*
 * Builds a five-tab information page in Xamarin.Forms. The constructor first creates a styled tab
 * control whose pages are five scroll-view fields, then fills each scroll view with content built
 * from hard-coded text. Sections come from two helpers: one wraps a content panel under a centred
 * title, and one places a view beside a right-aligned label. The milestone tab shows one slice of
 * two parallel arrays chosen by intMilestoneIndex, and its three range buttons set that index and
 * rebuild the tab. Link buttons store their target URI in BaseClass, and their handlers open it
 * through the device.
 */
using System;
using System.Collections.Generic;

using JalsaLin.Public;

using TorroTec.CustomControl;
using TorroTec.Public;

using PeldaVia.Public;


using Xamarin.Forms;

namespace JalsaLin.Pages
{
  /// <summary>
  /// Every section builder and helper is protected virtual, so a derived page can replace any tab's
  /// content or layout while keeping the same tab structure.
  /// </summary>
  internal class frmGalreLio : CustomizeXContentPage
  {
    /// <summary>
    /// Selects which slice of the milestone arrays DrawMilestone shows: 0 gives entries 0 to 7, 1
    /// gives 8 to 15 and 2 gives 16 to 24. It starts at 0, so the first range shows when the page
    /// opens; any other value yields an empty list.
    /// </summary>
    private int intMilestoneIndex;

    /// <summary>
    /// Each scroll view exists from construction and is handed to the tab control as a tab body.
    /// The section methods later replace its Content, so the tab shows whatever was assigned last.
    /// </summary>
    private CustomizeXScrollView svIntro = new CustomizeXScrollView();

    private CustomizeXScrollView svMilestone = new CustomizeXScrollView();

    private CustomizeXScrollView svMethodology = new CustomizeXScrollView();

    private CustomizeXScrollView svClientele = new CustomizeXScrollView();
    private CustomizeXScrollView svLinks = new CustomizeXScrollView();

    public frmGalreLio()
    {
      Title = "GalreLio";
      // The tab control is built first and holds these same scroll-view instances, so TabContent
      // can fill them afterwards. Because both calls are virtual, any derived override runs here,
      // before a derived constructor body has run.
      SubInitProperties();

      TabContent();
    }

    protected virtual void SubInitProperties()
    {
      CustomizeXTabControl varTabbedPages1 = new CustomizeXTabControl();
      // Header buttons are transparent over the primary colour, and the selected one switches to
      // the darker primary shade; all header text is white, above a white body.
      varTabbedPages1.TabHeaderButtonSelectedBackgroundColor =
        ModGenPub.MeteorColor.PrimaryDark;
      varTabbedPages1.TabHeaderBackgroundColor = ModGenPub.MeteorColor.Primary;
      varTabbedPages1.TabHeaderButtonBackgroundColor = Color.Transparent;
      varTabbedPages1.BackgroundColor = ModGenPub.MeteorColor.Primary;
      varTabbedPages1.TabHeaderButtonSelectedTextColor = Color.White;
      varTabbedPages1.TabHeaderButtonTextColor = Color.White;
      varTabbedPages1.TabBodyBackgroundColor = Color.White;
      // Tabs appear in list order, each with the same swipe behaviour and the trailing true flag
      // passed through to the tab control.
      varTabbedPages1.TabPages.AddRange(new List<CustomizeXTabPagesCollection>
      {
        new CustomizeXTabPagesCollection(svIntro, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Intro", true),
        new CustomizeXTabPagesCollection(svMilestone, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Milestone", true),
        new CustomizeXTabPagesCollection(svMethodology, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Methodology", true),
        new CustomizeXTabPagesCollection(svClientele, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Clientele", true),
        new CustomizeXTabPagesCollection(svLinks, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Links", true)
      });
      Content = varTabbedPages1;
    }

    /// <summary>
    /// Each call writes only its own scroll view, so the order of these calls does not change the
    /// result.
    /// </summary>
    protected virtual void TabContent()
    {
      Intro();
      Milestone();
      Methodology();
      Clientele();
      Links();
    }

    /// <summary>
    /// Sets the padding and spacing of the panel passed in, then returns a new vertical panel
    /// holding a 25-point centred title above it. Callers may keep adding children to the returned
    /// panel, as Milestone does.
    /// </summary>
    protected virtual CustomizeXPanel FntGenerateGroupPanel(string varGroupTitle, CustomizeXPanel pnlContent)
    {
      pnlContent.Padding = new Thickness(15, 5);
      pnlContent.Spacing = 5;

      var lytLayoutMain = new CustomizeXPanel { Spacing = 5 };
      lytLayoutMain.Padding = new Thickness(5);
      lytLayoutMain.Children.Add(new CustomizeXLabel { FillControlValue = varGroupTitle, FontSize = 25, HorizontalOptions = LayoutOptions.Center });
      lytLayoutMain.Children.Add(pnlContent);

      return lytLayoutMain;
    }

    /// <summary>
    /// Puts varLabel at the left of a horizontal panel and a 16-point label with varLabel1 at the
    /// right end. Callers pass an empty string when only the left view matters, which still adds an
    /// empty label 33 high.
    /// </summary>
    protected virtual CustomizeXPanel FntGenerateGroupRow(View varLabel, string varLabel1)
    {
      var lytLayoutRow = new CustomizeXPanel { Orientation = StackOrientation.Horizontal };
      lytLayoutRow.Children.Add(varLabel);
      lytLayoutRow.Children.Add(new CustomizeXLabel { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center, HeightRequest = 33, FontSize = 16, FillControlValue = varLabel1 });

      return lytLayoutRow;
    }

    protected virtual void Intro()
    {
      var secChapter1_Paragraph1 = "Galrelio Sdn. Bhd. is a leading provider of business solutions and Internet services in the region. Our services and solutions include standard business solution, mobile Solution, customize and outsourcing services to turnkey software project.";
      var secChapter1_Paragraph2 = "With the strong belief in delivering values to our clients and partners, GalreLio is committed to deliver solutions with high degree of practicality, customization and cost-effectiveness.";
      var secChapter1_Paragraph3 = "Coupled with strong business acumen, solution creativity and technology skill sets, GalreLio enables enterprises in the areas of proactive planning, monitoring, analysis and reporting.";

      // Each paragraph becomes a row with an empty right-hand label, and the stacked rows are
      // wrapped under the section title.
      var pnlMain = new CustomizeXPanel { BaseID = "pnlMain" };
      pnlMain.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter1_Paragraph1 }, ""));
      pnlMain.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter1_Paragraph2 }, ""));
      pnlMain.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter1_Paragraph3 }, ""));

      svIntro.Content = FntGenerateGroupPanel("INTRODUCE", pnlMain);
    }

    protected virtual void Milestone()
    {
      // The range buttons sit in a horizontal scroll view so the row can scroll sideways when it
      // is wider than the screen.
      var pnlYearsPanel = new CustomizeXPanel
      {
        BaseID = "pnlYearsButton",
        Orientation = StackOrientation.Horizontal
      };
      // Each button's handler sets intMilestoneIndex to its range and then calls this method again
      // to rebuild the tab.
      pnlYearsPanel.Children.Add(new CustomizeXButton
      {
        BackgroundColor = ModGenPub.MeteorColor.Primary,
        TextColor = Color.White,
        HeightRequest = 40,
        WidthRequest = 126,
        FontSize = 16,
        Text = "2004-2006",
        ActionOnClicked = Btn2004_Clicked
      });
      pnlYearsPanel.Children.Add(new CustomizeXButton
      {
        BackgroundColor = ModGenPub.MeteorColor.Primary,
        TextColor = Color.White,
        HeightRequest = 40,
        WidthRequest = 126,
        FontSize = 16,
        Text = "2007-2010",
        ActionOnClicked = Btn2007_Clicked
      });
      pnlYearsPanel.Children.Add(new CustomizeXButton
      {
        BackgroundColor = ModGenPub.MeteorColor.Primary,
        TextColor = Color.White,
        HeightRequest = 40,
        WidthRequest = 130,
        FontSize = 16,
        Text = "2011-Present",
        ActionOnClicked = Btn2011_Clicked
      });
      var scrMilestoneYears = new CustomizeXScrollView
      {
        Orientation = ScrollOrientation.Horizontal,
        Content = pnlYearsPanel
      };

      // The titled panel starts with an empty content panel, and the entries and buttons are
      // appended after it, so the milestone list sits above the range buttons.
      var pnlMilestone = FntGenerateGroupPanel("MILESTONE", new CustomizeXPanel());
      pnlMilestone.Children.Add(DrawMilestone());
      pnlMilestone.Children.Add(scrMilestoneYears);

      // Assigning Content replaces any earlier milestone layout, which is what lets the range
      // buttons rebuild the tab by calling this method again.
      svMilestone.Content = pnlMilestone;
    }

    protected virtual void Methodology()
    {
      // This second tab control is nested inside the methodology scroll view, under the overview
      // group and an empty separator panel, with one tab per project phase.
      CustomizeXTabControl varTabbedPages1 = new CustomizeXTabControl();

      var secChapter5_SubTitle1 = "Systematic Development Methodology";
      var secChapter5_Paragraph1 = "Behind the success and quality delivery of every solution or project, Galrelio with its experienced professional staffs endorse its in-house project development methodology to ensure every careful step regarding the development has been taken care of.";

      var pnlSeparator = new CustomizeXPanel();

      // The overview group's sub-title and paragraph each get a row of their own, then are wrapped
      // under a title like every other section.
      var pnlGeneralContent = new CustomizeXPanel { BaseID = "pnlMethodology" };
      pnlGeneralContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_SubTitle1 }, string.Empty));
      pnlGeneralContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Paragraph1 }, string.Empty));
      var pnlGeneral = FntGenerateGroupPanel("SUCCESSES WITH", pnlGeneralContent);

      var secChapter5_Main1_SubParagraph1 = "This initial phase sees Galrelio starts with discovery study.";

      var secChapter5_Main1_SubParagraph2 = "The objective of this study is to understand our client business environment so that the client can capitalize on the benefits of the solution that Galrelio is going to propose. During discovery study, Galrelio professional staff will assess and define the initial scope of the project and detailed user requirements.";

      var pnlInceptionContent = new CustomizeXPanel { BaseID = "pnlMethodology" };
      pnlInceptionContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Main1_SubParagraph1 }, string.Empty));
      pnlInceptionContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Main1_SubParagraph2 }, string.Empty));
      var pnlInception = FntGenerateGroupPanel("INCEPTION", pnlInceptionContent);

      var secChapter5_Normal1 = "During this phase, Galrelio will revisit some of the critical functions and features to meet the actual expectation of client. This phase allows Galrelio to clearly define the objectives, schedule, detailed scope of work as well as the implementation plan. At the end of this phase, the blue print will be tabled for further action.";

      var pnlDefinitionContent = new CustomizeXPanel { BaseID = "pnlMethodology1" };
      pnlDefinitionContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Normal1 }, string.Empty));
      var pnlDefinition = FntGenerateGroupPanel("DEFINITION", pnlDefinitionContent);

      var secChapter5_Normal2 = "This is the actual phase of project construction within project development life cycle. It is also important to note that the project management and quality assurance activities are critical to the project quality and success. To ensure the project is running smoothly and according to the schedule, Galrelio has its in-house tracking system - Daily Progress Report (DPR) to assist in the process.";

      var pnlConstructionContent = new CustomizeXPanel { BaseID = "pnlMethodology2" };
      pnlConstructionContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Normal2 }, string.Empty));
      var pnlConstruction = FntGenerateGroupPanel("CONSTRUCTION & CONTROL", pnlConstructionContent);

      var secChapter5_Normal3 = "At the end of Phase 3 ( C&C ), Galrelio will be equipped with actual roll-out plan for the project. One of the critical activities in this phase is to prepare users for the testing with the assistance from client's Project Manager. At the end of the phase, user acceptance will be conducted before the system goes live.";

      var pnlImplementationContent = new CustomizeXPanel { BaseID = "pnlMethodology3" };
      pnlImplementationContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Normal3 }, string.Empty));
      var pnlImplementation = FntGenerateGroupPanel("IMPLEMENTATION", pnlImplementationContent);

      var secChapter5_Normal4 = "There are two principal activities to be conducted by Galrelio personnel in this phase. First, post-implementation review will be carried as post-mortem to the current project. The objective is to improve future phase of project quality and performance. Secondly, Galrelio will commence post-implementation support activities during the warranty period for the client. The escalation procedure will be introduced.";

      var pnlPostImplementationContent = new CustomizeXPanel { BaseID = "pnlMethodology4" };
      pnlPostImplementationContent.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter5_Normal4 }, string.Empty));
      var pnlPostImplementation = FntGenerateGroupPanel("POST-IMPLEMENTATION", pnlPostImplementationContent);

      // Phase tabs follow the order of the methodology, each holding its titled panel directly,
      // with no scroll view of its own.
      varTabbedPages1.TabPages.AddRange(new List<CustomizeXTabPagesCollection>
      {
        new CustomizeXTabPagesCollection(pnlInception, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Inception", true),
        new CustomizeXTabPagesCollection(pnlDefinition, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Definition", true),
        new CustomizeXTabPagesCollection(pnlConstruction, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "C & C", true),
        new CustomizeXTabPagesCollection(pnlImplementation, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Implementation", true),
        new CustomizeXTabPagesCollection(pnlPostImplementation, ModLibVariable.EnmTabControlSwipeBehaviour.LeftToRight_Tag, "Post-Implementation", true)
      });

      // Stacks the overview group, the separator and the phase tabs vertically, and the stack
      // becomes the scroll view's only content.
      var pnlMethodologyMain = new CustomizeXPanel();
      pnlMethodologyMain.Children.Add(pnlGeneral);
      pnlMethodologyMain.Children.Add(pnlSeparator);
      pnlMethodologyMain.Children.Add(varTabbedPages1);

      svMethodology.Content = pnlMethodologyMain;
    }

    protected virtual void Clientele()
    {
      var secChapter2_Paragraph1 = "With scalable, cost efficient, and reliable IT solutions, Galrelio emphasizes stability and quality of service in addressing the business critical needs of our customers.";

      var secChapter2_Paragraph2 = "Our clients include diverse organizations, from auto parts industry to retail chain-store. Regardless of industry vertical or company size, we have a solution to meet your business needs.";

      var secChapter2_Paragraph3 = "Working as a close partner and advisor, Galrelio assists clients in the design, integration and management of IT systems to deliver effective solutions that meet business objectives both now and into the future.";

      // Built the same way as Intro: one row per paragraph, wrapped under the section title.
      var pnlClientele = new CustomizeXPanel { BaseID = "pnlClientele" };
      pnlClientele.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter2_Paragraph1 }, string.Empty));
      pnlClientele.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter2_Paragraph2 }, string.Empty));
      pnlClientele.Children.Add(FntGenerateGroupRow(new CustomizeXLabel { FontSize = 16, FillControlValue = secChapter2_Paragraph3 }, string.Empty));

      svClientele.Content = FntGenerateGroupPanel("CLIENTELE", pnlClientele);

    }

    protected virtual void Links()
    {
      // BaseClass carries the URI the click handler opens, and FillControlValue carries the
      // visible text; a transparent background with blue text makes the button look like a link.
      CustomizeXButton btnMeteorWebSite = new CustomizeXButton
      {
        BaseClass = "http://www.galrelio.example/",
        HorizontalOptions = LayoutOptions.StartAndExpand,
        BackgroundColor = Color.Transparent,
        TextColor = Color.Blue,
        FillControlValue = "Galrelio Home Page",
        ActionOnClicked = BtnMeteorWeb_Clicked
      };
      // The app URI stored here is opened only when the handler finds the app installed; otherwise
      // the handler opens a fixed web address instead.
      CustomizeXButton btnFB = new CustomizeXButton
      {
        BaseClass = "fb://page/000000000000000",
        HorizontalOptions = LayoutOptions.StartAndExpand,
        BackgroundColor = Color.Transparent,
        TextColor = Color.Blue,
        FillControlValue = "Facebook",
        ActionOnClicked = BtnFacebook_Clicked
      };
      // The subject is passed as a mailto query, so the mail handler the device opens gets it with
      // the address.
      CustomizeXButton btnEmail = new CustomizeXButton
      {
        BaseClass = "mailto:support@galrelio.example?subject=Galrelio Support",
        HorizontalOptions = LayoutOptions.StartAndExpand,
        BackgroundColor = Color.Transparent,
        TextColor = Color.Blue,
        FillControlValue = "Email Us",
        ActionOnClicked = BtnEmail_Clicked
      };

      // Each link button takes the left side of a row, with an empty label on the right, as the
      // text rows do.
      var pnlLinks = new CustomizeXPanel { BaseID = "pnlLinks" };
      pnlLinks.Children.Add(FntGenerateGroupRow(btnMeteorWebSite, string.Empty));
      pnlLinks.Children.Add(FntGenerateGroupRow(btnFB, string.Empty));
      pnlLinks.Children.Add(FntGenerateGroupRow(btnEmail, string.Empty));

      svLinks.Content =
        FntGenerateGroupPanel("Links", pnlLinks);

    }

    protected virtual CustomizeXPanel DrawMilestone()
    {
      // These are parallel arrays, so entry i of the years pairs with entry i of the texts, and
      // both must keep the same order and length (25 each). A year repeats when several milestones
      // share it.
      var strMilestoneYears = new[]
      {
        "2004","2005","2005","2006","2006", "2006", "2006","2006",
        "2007", "2008", "2008", "2009", "2010", "2010", "2010", "2010", "2011", "2011", "2012", "2012",
        "2013", "2013", "2013", "2013", "2013"
      };
      var strMilestoneWord = new[]
      {
        "Galrelio founded on 1st of April, office in Northvale","First copy of AutoERP (now Auto Powersuite) sold on March", "Become Dell Certified Valued Added Reseller", "Work with Pritatro to facilitate its' resellers' reward portal", "Partner with MAKNA", "AutoERP first mobile version made available on HP IPAQ", "Partner with UBS and co-launch UBS-SMS system", "Enter Indonesia, provide B.I. solution to its local business",
        "Office relocated in Eastfield", "Launch GARMENIX Mobile 6.0 for HTC HD/TyTN II", "Launch GARMENIX Mobile 6.5 & GARMENIX 2008", "First 100 GARMENIX deployment in Auto Parts aftermarket business", "Enter Bangladesh, provide service solution to Nokia Bangladesh", "Launch GARMENIX 2010 which is GST-ready", "GARMENIX deploy in Africa & Myanmar", "Implement Dynamic Coding Technology into PowerSuite Platform", "Launch GARMENIX Mobile 1.0 for Android devices", "Obtained Microsoft Certified Partner status", "Launch GARMENIX Mobile for Android Phone & Tablet", "Incorporated Galrelio Travel S/B for Travel PowerSuite R&D", "GARMENIX reaches new height with 300 active licensed users!","Launch GARMENIX 2013 and GARMENIX Mobile 1.0 for iOS (iPhone)", "Incorporated Galrelio R&D S/B which focus in cloud computing", "Acquire an office lot in Sample Tower, Westbridge for new office", "File application for MSC status"
      };
      var pnlMain = new CustomizeXPanel();

      // intPointerIndex is the first entry and intPointerLength is the exclusive end, not a count.
      // For example, case 1 shows entries 8 to 15, the eight events dated 2007 to 2010.
      int intPointerIndex = 0;
      int intPointerLength = 0;
      // An index outside 0 to 2 leaves both values at zero, so the loop does not run and an empty
      // panel is returned.
      switch (intMilestoneIndex)
      {
        case 0:
          intPointerLength = 8;
          break;
        case 1:
          intPointerIndex = 8;
          intPointerLength = 16;
          break;
        case 2:
          intPointerIndex = 16;
          intPointerLength = 25;
          break;

      }

      // Only the years array bounds the loop, so the texts array must be at least as long. In case
      // 2 the end of 25 equals the array length, giving entries 16 to 24.
      for (int intCount = intPointerIndex; (intCount < strMilestoneYears.Length) && (intCount < intPointerLength); intCount++)
      {
        var pnlYearPanel = new CustomizeXPanel
        {
          HorizontalOptions = LayoutOptions.StartAndExpand,
          Orientation = StackOrientation.Horizontal,
          Padding = new Thickness(3, 3),
          Spacing = 5
        };
        // Each entry is a row made of a bold, fixed-width year badge on a light background, with
        // its milestone text pushed to the right.
        pnlYearPanel.Children.Add(FntGenerateGroupRow(
          new CustomizeXLabel
          {
            HorizontalOptions = LayoutOptions.Start,
            VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
            FontSize = 17,
            FontAttributes = FontAttributes.Bold,
            BackgroundColor = Color.FromRgb(153, 215, 219),
            HeightRequest = 33,
            WidthRequest = 60,
            MinimumWidthRequest = 50,
            FillControlValue = strMilestoneYears[intCount]
          }, strMilestoneWord[intCount]));
        pnlMain.Children.Add(pnlYearPanel);
      }

      return pnlMain;
    }

    /// <summary>
    /// The button text turns purple to mark the link as followed, and the URI to open comes from
    /// the button's BaseClass.
    /// </summary>
    private void BtnMeteorWeb_Clicked(object sender, EventArgs e)
    {
      (sender as CustomizeXButton).TextColor = Color.Purple;
      Device.OpenUri(new Uri((sender as CustomizeXButton).BaseClass));
    }

    private void BtnFacebook_Clicked(object sender, EventArgs e)
    {
      (sender as CustomizeXButton).TextColor = Color.Purple;
      var strFBSite = (sender as CustomizeXButton).BaseClass;

      // FntAppsInstalled is asked about the configured app name. When it returns true, the app URI
      // stored on the button is opened; otherwise the fixed web page is opened.
      Device.OpenUri(new Uri(ModGenPub.FntAppsInstalled(ModProjectVariable.varFBAppInstallName)
                  ? strFBSite : @"https://www.facebook.com/Galrelio/"));
    }

    /// <summary>
    /// Works the same way as the home-page link: it marks the button as followed, then opens the
    /// mailto URI from BaseClass.
    /// </summary>
    private void BtnEmail_Clicked(object sender, EventArgs e)
    {
      (sender as CustomizeXButton).TextColor = Color.Purple;
      Device.OpenUri(new Uri((sender as CustomizeXButton).BaseClass));
    }

    private void Btn2004_Clicked(object sender, EventArgs e)
    {
      // The index must be set before Milestone runs, because DrawMilestone reads it while the tab
      // is rebuilt.
      intMilestoneIndex = 0;
      svMilestone.Children.Clear();
      /// Call Again To Make Display Relocate
      Milestone();
    }

    private void Btn2007_Clicked(object sender, EventArgs e)
    {
      // Selects entries 8 to 15 before the rebuild below.
      intMilestoneIndex = 1;
      svMilestone.Children.Clear();
      /// Call Again To Make Display Relocate
      Milestone();
    }

    private void Btn2011_Clicked(object sender, EventArgs e)
    {
      // Selects entries 16 to 24 before the rebuild below.
      intMilestoneIndex = 2;
      svMilestone.Children.Clear();
      /// Call Again To Make Display Relocate
      Milestone();
    }

  }
}
