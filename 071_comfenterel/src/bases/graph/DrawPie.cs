/*
 * Draws a pie chart onto the Graphics held by GraphParam, with one elliptical ring per series
 * nested inside one another. drawGraph resets the pie settings and refuses negative data. It then
 * runs the StatisticGraph layout helpers in order, and fits and centres the rings in the area that
 * is left. For each series, the categories become consecutive slices starting at angle 0 and
 * coloured by category index. A single series gets leader lines with value or percentage labels;
 * with several series only the series names are labelled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace com.fenterel.bases.graph
{
  public class DrawPie : DrawBase
  {
  internal GraphParam gp;
  public DrawPie( GraphParam graphParam)
  {
    this.gp = graphParam;
  }
  /// <summary>
  /// sb, link and target are only passed on to drawLegend; everything else is drawn straight onto
  /// gp.g.
  /// </summary>
  public virtual void  drawGraph(StringBuilder sb, String link, String target)
  {
    int hRadius = 0;		//水平半径
	int vRadius = 0;		//垂直半径
	// These overwrite any caller values. pieHeight 0 gives a flat pie and pieRotation 100 makes
	// the vertical radius equal the horizontal one, so the clamps below always see these values.
	gp.coorWidth = 0;
    gp.pieHeight = 0;
    gp.pieRotation = 100;
    gp.initGraphInset();
    // Negative data stops drawing before any layout, leaving only a black message raised one font
    // height above y 50.
    if( gp.minValue < 0)
    {
      SupportClass.GraphicsManager.manager.SetColor(gp, Color.Black);
      SupportClass.GraphicsManager.manager.SetFont(gp.g, gp.GFV_TITLE.font);
      gp.g.DrawString("画饼形图不能有负数值。", SupportClass.GraphicsManager.manager.GetFont(gp.g),  SupportClass.GraphicsManager.manager.GetPaint(gp.g), 50,50-SupportClass.GraphicsManager.manager.GetFont(gp.g).GetHeight());
      return;
    }
    if( gp.pieHeight > 100 ) gp.pieHeight = 100;
		if( gp.pieHeight < 0) gp.pieHeight = 0;
    

    StatisticGraph.drawLegend( sb, link, target, gp);

    StatisticGraph.drawTitle( gp);
    StatisticGraph.drawLabel( gp);    
    StatisticGraph.keepGraphSpace( gp);


    gp.graphRect = new Rectangle( gp.leftInset, gp.topInset, 
      gp.graphWidth - gp.leftInset - gp.rightInset, 
      gp.graphHeight - gp.topInset - gp.bottomInset);
    // Plot areas under 10 pixels in either direction are not drawn.
    if( gp.graphRect.Width < 10 || gp.graphRect.Height < 10) return;

    // 确定所绘制的图形的轮廓
    if( gp.series.Count == 0){
      // Each ring adds one horizontal radius step: width 400 with 2 series gives hRadius 100 and
      // an outer radius of 200.
      hRadius = gp.graphRect.Width/2;
    }
    else{
      hRadius =(int)(gp.graphRect.Width/(2*gp.series.Count));		//水平半径
    }

    // The pieHeight/100 term reserves room for elevation: height 300, 2 series and pieHeight 0
    // give vRadius 75.
    vRadius = (int)(gp.graphRect.Height/(2*gp.series.Count + gp.pieHeight/100d) ) ;	//垂直半径
    if( gp.pieRotation < 10) gp.pieRotation = 10;
    if( gp.pieRotation > 100) gp.pieRotation = 100;

    // pieRotation is the vertical-to-horizontal ratio in percent, and the tighter radius wins.
    // With hRadius 100, vRadius 75 and ratio 100, 100 > 75, so hRadius becomes 75 and the rings
    // are circles.
    if( hRadius * (gp.pieRotation/100d) > vRadius){
      hRadius =(int)( vRadius / (gp.pieRotation/100d));
    }else{
      vRadius = (int) (hRadius * gp.pieRotation / 100d);
    }

    int dElevation = (int)(vRadius * (gp.pieHeight/100d));
    
    // Shrinks graphRect to the outer ring plus elevation and centres it in the old area: 400x300
    // with radius 75 and 2 series becomes 300x300, shifted right by 50.
    int graphWidth = hRadius * (2 * gp.series.Count);
		int graphHeight = vRadius * (2 * gp.series.Count) + (int)(vRadius * (gp.pieHeight/100d));
    gp.graphRect = new Rectangle( gp.graphRect.X + (gp.graphRect.Width - graphWidth)/2, 
					gp.graphRect.Y + (gp.graphRect.Height - graphHeight)/2, 
					graphWidth, 
					graphHeight);

    
    int centX = gp.graphRect.X +gp.graphRect.Width/2;			//圆的坐标中心值
    // Places centY so the outer ellipse, drawn from centY - vr - dElevation, starts exactly at the
    // top of graphRect.
    int centY = gp.graphRect.Y +dElevation + (gp.graphRect.Height - dElevation)/2;

    bool isCut = gp.series.Count == 1 && gp.cutPie;
    
    // 一个一个系列的画饼
    for( int s=0; s< gp.series.Count; s++)
    {
      double sum = 0 ;

      double curA = 0;		// 当前偏转的角度

      int hr= 0;			//水平半径
			int vr= 0;			//垂直半径
			// The first series gets the largest radii, so later series are drawn on top as smaller
			// inner rings.
			hr=( gp.series.Count - s)*hRadius;
			vr=( gp.series.Count - s)*vRadius;
      // 求总和
      double maxValue = 0;
      int isCutThis = - 1;
      int clSX = 0, clSY = 0;

      double dPercentAxis = 0;		// 第一个的角度的最大值

      int dCutX =0 , dCutY = 0;

      // This first pass sums the series and finds the first category with the strictly largest
      // positive value. A null series entry or an invalid value counts as zero.
      for( int j = 0; j<gp.category.Count; j++){
        GraphDataSource gd = (GraphDataSource) gp.graphData.get_Renamed( gp.category[ j] );
        double d = 0;
        Object o = gp.series[ s];
        if( o == null){
          d = 0;
        }
        else{
          Object obj = gd.get_Renamed( o);
          if( !GraphParam.isValid( obj)) d = 0;
          else{
            ValueType n = (ValueType)obj;
            d = System.Convert.ToDouble(n);
            if( d > maxValue)
            {
              maxValue = (double) d;
              isCutThis = j;
            }
          }
        }
        sum += d;
      }
      // A series summing to zero is skipped entirely, including its name label and the centY
      // shift.
      if( sum == 0) continue;

      double perA = 0;
      double percentSum = 0;
      for( int j = 0; j<gp.category.Count; j++)
      {
        GraphDataSource gd = (GraphDataSource) gp.graphData.get_Renamed( gp.category[ j]);
        double d = 0;
        perA = 0;
        Object o = gp.series[ s];
        if( o == null){
          d = 0;
        }
        else{
          Object obj = gd.get_Renamed( o);
          if( !GraphParam.isValid( obj)) d = 0;
          else{
            ValueType n = (ValueType)obj;
            d = System.Convert.ToDouble(n);
          }
        }
        // The last category takes whatever is left of 360, so rounding leaves no gap: values 1, 1,
        // 1 give 120, 120 and 360 - 240 = 120.
        perA = 360 * (d/sum);
        if( j == gp.category.Count - 1)
        {
          perA = (360 - curA);
        }
        // The cut slice moves 20 pixels along its middle angle. Angles are negated and y uses -sin
        // because the arcs run counterclockwise on a screen whose y axis points down.
        if( isCut && isCutThis == j)
        {
          dCutX = (int)(20*System.Math.Cos( SupportClass.DegreesToRadians(-curA - perA/2)));
          dCutY = (int)(-20*System.Math.Sin( SupportClass.DegreesToRadians(-curA - perA/2)));
        }else
        {
          dCutX = 0;
          dCutY = 0;
        }

        // Colours cycle through seriesColor by category index, so extra categories reuse colours.
        StatisticGraph.setPaint( gp, centX - hr + dCutX, centY - vr -dElevation + dCutY, 2*hr, 2*vr, ref gp.seriesColor[ j % gp.seriesColor.Length ], true );
        GraphicsPath path = null;

          path = SupportClass.Arc2DSupport.CreateArc2D(centX-hr + dCutX, centY-vr - dElevation + dCutY,2*hr,2*vr,(float)-curA, (float)-perA, 2);

        gp.g.FillPath( SupportClass.GraphicsManager.manager.GetPaint(gp.g), path);
        SupportClass.GraphicsManager.manager.SetColor(gp, gp.lineColor);
        gp.g.DrawPath( SupportClass.GraphicsManager.manager.GetPen(gp.g), path);

        if( gp.series.Count == 1){
          // The leader line runs from half the radius inside the slice to 5 pixels beyond its rim,
          // along the slice's middle angle.
          int RX = centX + (int)(System.Math.Round(hr/2 * System.Math.Cos(SupportClass.DegreesToRadians(-curA - perA/2)))) + dCutX;
				  int RY = centY - (int)(System.Math.Round(vr/2 * System.Math.Sin(SupportClass.DegreesToRadians(-curA - perA/2)))) + dCutY;
          int FX =  centX + (int)(System.Math.Round((hr + 5) * System.Math.Cos(SupportClass.DegreesToRadians(-curA - perA/2)))) + dCutX;
          int FY = centY - (int)(System.Math.Round((vr + 5) * System.Math.Sin(SupportClass.DegreesToRadians(-curA - perA/2)))) + dCutY;

          SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
          String text = "";

          double toLA = 360 - (curA + perA/2);
          switch( gp.dispValueType)
          {
            // Type 1 draws neither text nor a line. Type 2 shows the raw value with dataMarkFormat
            // or "{0:G}". Type 3 and any other value show the slice's share as a percentage.
            case 1:
              text = "";
              break;
            case 2:
              String format;
              if( GraphParam.isValid( gp.dataMarkFormat)) format = gp.dataMarkFormat;
              else format = "{0:G}";
              gp.g.DrawLine( SupportClass.GraphicsManager.manager.GetPen(gp.g), RX,RY,FX,FY);
              text =String.Format( format, d);
              break;
            case 3:
            default:
              if( GraphParam.isValid( gp.dataMarkFormat)) format = gp.dataMarkFormat;
              else format = "{0:p}";
              gp.g.DrawLine( SupportClass.GraphicsManager.manager.GetPen(gp.g), RX,RY,FX,FY);
              // The largest slice's label is held back and its position saved. percentSum adds up
              // the other labels by parsing each formatted text without its last character,
              // expected to be the percent sign.
              if( j != isCutThis){
                text =String.Format( format, d/sum);
                percentSum += System.Double.Parse( text.Substring( 0, text.Length-1));
              }
              else
              {
                dPercentAxis = toLA;
                clSX = FX;
                clSY = FY;
              }
              break;
          }
          StatisticGraph.drawOutCircleText( gp.GFV_VALUE, text, toLA, FX, FY);
        }
        curA += perA;
      }//cat
      // The held-back label gets 100 minus the other shown percentages, so the labels add to
      // exactly 100: three equal slices shown as 33.33 each leave 33.34.
      if( gp.dispValueType > 2 && gp.series.Count == 1){
        String format;
        if( GraphParam.isValid( gp.dataMarkFormat)) format = gp.dataMarkFormat;
        else format = "{0:p}";
        String maxText =String.Format( format, (100-percentSum)/100);
        StatisticGraph.drawOutCircleText( gp.GFV_VALUE, maxText, dPercentAxis, clSX,  clSY);
      }
      if( gp.series.Count > 1) {
        // 360/Count is integer division, so 3 series are labelled at 0, 120 and 240 degrees, and 7
        // series at multiples of 51.
        int angle = (int)System.Math.Round((double)(360/gp.series.Count)) * s;
        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
        // The leader starts in the middle of this series' band and ends 5 pixels outside the outer
        // ring.
        int RX = centX + (int)(System.Math.Round( (hr -hRadius/2 ) * System.Math.Cos( SupportClass.DegreesToRadians( angle))));
			  int RY = centY - (int)(System.Math.Round ((vr-vRadius/2) * System.Math.Sin( SupportClass.DegreesToRadians( angle))));
			  int FX = centX + (int)(System.Math.Round ((hRadius * gp.series.Count + 5)* System.Math.Cos( SupportClass.DegreesToRadians( angle))));
			  int FY = centY - (int)(System.Math.Round((vRadius * gp.series.Count +5)* System.Math.Sin( SupportClass.DegreesToRadians( angle))));
        gp.g.DrawLine( SupportClass.GraphicsManager.manager.GetPen(gp.g), RX, RY, FX, FY);
        StatisticGraph.drawOutCircleText( gp.GFV_XLABEL, gp.series[ s].ToString(), angle, FX, FY );
      }

      // Each further ring is raised by the elevation, so inner rings sit higher when pieHeight is
      // non-zero.
      centY -= dElevation;

    }//series
  }
}
}
