/*
 * Draws debug shapes (polylines, circles, fans and rectangles) as immediate-mode GL lines in an
 * orthographic 0–1 screen space, and adds a coloured log helper. The polyline, circle and fan
 * methods convert world points through GameUtil.WorldToScreenPos0To1, while DrawRect passes its
 * corners to GL as given. A drawing method called without a material falls back to one material
 * kept in a static field, and a new Material is created only when that field is still empty. Each
 * draw is wrapped in PushMatrix/PopMatrix, so the ortho projection set for drawing is undone
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

class DebugUtil
{
    /// <summary>
    /// Shared fallback material for all drawing methods, created on the first draw that gets no
    /// material.
    /// </summary>
    static Material m_pGLMat;

    public static void GLLine(List<Vector3> worldPosList, Color col, Material mat = null)
    {
        // With no material passed, one shared Material built from the "Shader/forGL" resource is
        // used.
        if (!mat)
        {
            Shader sh = AssetMgr.instance.LoadRes("Shader/forGL", typeof(Shader)) as Shader;
            mat = m_pGLMat ? m_pGLMat : (m_pGLMat = new Material(sh));
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();

        // GL.LINES takes vertices in pairs, so each inner point is sent twice, once as the end of
        // one segment and once as the start of the next; points a, b, c become segments a–b and
        // b–c, and the shape is not closed back to the first point.
        GL.Begin(GL.LINES);
        GL.Color(col);

        for (int i = 0; i < worldPosList.Count; i++)
        {
            GL.Vertex(GameUtil.WorldToScreenPos0To1(worldPosList[i]));
            if (i + 1 < worldPosList.Count)
            {
                GL.Vertex(GameUtil.WorldToScreenPos0To1(worldPosList[i + 1]));
            }
        }

        GL.End();

        GL.PopMatrix();
    }

    public static void MarkPosition(Vector3 pos)
    {
        // Draws three red circles of radius 0.3, 0.6 and 0.9 around pos, each sampled every 5° (72
        // points) in the x-y plane.
        for (int j = 1; j < 4; j++)
        {
            List<Vector3> points = new List<Vector3>();
            float radius = 0.3f * j;
            for (int i = 0; i < 360; i += 5)
            {
                float angle = i * Mathf.Deg2Rad;
                float x = Mathf.Cos(angle);
                float y = Mathf.Sin(angle);
                Vector3 p = pos + new Vector3(x, y) * radius;
                points.Add(p);
            }
            GLLine(points, Color.red);
        }
    }

    public static void DrawCircle(Vector3 center, float radius)
    {
        // Samples 72 points at 5° steps in the x-y plane around center and draws them as one red
        // polyline through GLLine.
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < 360; i += 5)
        {
            float angle = i * Mathf.Deg2Rad;
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);
            Vector3 p = center + new Vector3(x, y) * radius;
            points.Add(p);
        }

        GLLine(points, Color.red);
    }

    public static void DrawFan(Vector3 _fanCenter, float _fanRadius, float _fanAngle, Vector3 _fanDir, Color col, Material mat = null)
    {
        if (!mat)
        {
            Shader sh = AssetMgr.instance.LoadRes("Shader/forGL", typeof(Shader)) as Shader;
            mat = m_pGLMat ? m_pGLMat : (m_pGLMat = new Material(sh));
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();

        GL.Begin(GL.LINES);
        GL.Color(col);
        // The center vertex opens the first segment, each arc point is then sent twice, and the
        // center closes the last one, so the pairs are center–p0, p0–p1, …, pn–center, which is
        // the outline of the fan.
        GL.Vertex(GameUtil.WorldToScreenPos0To1(_fanCenter));

        // The arc is centred on _fanDir: it starts half of _fanAngle before the angle of _fanDir
        // measured from +x, in degrees until it is converted to radians in the loop.
        float beginAngle = GameUtil.FromToAngle(Vector3.right, _fanDir) - _fanAngle * 0.5f;
        // The step count rounds up so no step exceeds 5°. For example, 90° gives 18 steps of 5°
        // and 92° gives 19 steps of about 4.84°, with stepCount+1 arc points.
        float stepCount = Mathf.Ceil(_fanAngle / 5);
        float deltaAngle = _fanAngle / stepCount;
        for (int i = 0; i <= stepCount; i++)
        {
            float angle = beginAngle + deltaAngle * i;
            angle = angle * Mathf.Deg2Rad;
            Vector3 deltaPos = _fanCenter;
            deltaPos.x += _fanRadius * Mathf.Cos(angle);
            deltaPos.y += _fanRadius * Mathf.Sin(angle);
            deltaPos = GameUtil.WorldToScreenPos0To1(deltaPos);

            GL.Vertex(deltaPos);
            GL.Vertex(deltaPos);
        }
        GL.Vertex(GameUtil.WorldToScreenPos0To1(_fanCenter));
        GL.End();

        GL.PopMatrix();
    }

    public static void DrawFan(Vector3 _fanCenter, float _fanRadius, float _fanAngle, Vector3 _fanDir, Material mat = null)
    {
        // Same fan outline drawn in green.
        DrawFan(_fanCenter, _fanRadius, _fanAngle, _fanDir, Color.green, mat);
    }

    public static void DrawRect(Vector3 bottomLeft, Vector3 topRight)
    {
        DrawRect(bottomLeft, topRight, Color.green);
    }

    public static void DrawRect(Vector3 bottomLeft, Vector3 topRight, Color col, Material mat = null)
    {
        if (!mat)
        {
            Shader sh = AssetMgr.instance.LoadRes("Shader/forGL", typeof(Shader)) as Shader;
            mat = m_pGLMat ? m_pGLMat : (m_pGLMat = new Material(sh));
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();

        // The corners are not converted from world space, so after LoadOrtho they must already be
        // in 0–1 screen coordinates; the strip repeats bottomLeft to close the rectangle.
        GL.Begin(GL.LINE_STRIP);
        GL.Color(col);
        Vector3 bottomRight = new Vector3(topRight.x, bottomLeft.y);
        Vector3 topLeft = new Vector3(bottomLeft.x, topRight.y);
        GL.Vertex(bottomLeft);
        GL.Vertex(bottomRight);
        GL.Vertex(topRight);
        GL.Vertex(topLeft);
        GL.Vertex(bottomLeft);
        GL.End();

        GL.PopMatrix();
    }

    public static void LogYellow(string content, params object[] args)
    {
        // content is a string.Format pattern filled from args, and the result is wrapped in Unity
        // rich-text colour tags so the console shows it in yellow.
        Debug.Log("<color=yellow>" + string.Format(content, args) + "</color>");
    }
}
