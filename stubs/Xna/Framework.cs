// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.
// Real work: the math types (Vector2/3/4, Matrix, Quaternion, Plane, Rectangle, Point, Color,
// MathHelper) with XNA's right-handed conventions (row vectors, v * M, Translation in M41..M43);
// the game loop (Game, components, GameTime, GraphicsDeviceManager) running frames of fixed
// 1/60 s game time; and the console pad that Game.Run reads from standard input.
// Only the members the game calls are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public static float ToRadians(float degrees) { return degrees * (Pi / 180f); }
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }
        public static Vector2 UnitY { get { return new Vector2(0, 1); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).Length(); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
        public static Vector2 operator *(float s, Vector2 v) { return new Vector2(v.X * s, v.Y * s); }
        public static Vector2 operator /(Vector2 v, float s) { return new Vector2(v.X / s, v.Y / s); }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public void Normalize() { this = Normalize(this); }
        public static Vector3 Normalize(Vector3 v) { return v / v.Length(); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
        /// <summary>
        /// Dot is internal in this stub, so only this assembly can call it; XNA's Vector3.Dot is
        /// public.
        /// </summary>
        internal static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) { return a + (b - a) * amount; }

        /// <summary>Rotates v by the quaternion q (v' = q v q*).</summary>
        public static Vector3 Transform(Vector3 v, Quaternion q)
        {
            Vector3 u = new Vector3(q.X, q.Y, q.Z);
            Vector3 t = 2f * Cross(u, v);
            return v + q.W * t + Cross(u, t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator *(float s, Vector3 v) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator /(Vector3 v, float s) { return new Vector3(v.X / s, v.Y / s, v.Z / s); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 v, float w) { X = v.X; Y = v.Y; Z = v.Z; W = w; }

        /// <summary>Row vector times matrix: v * m.</summary>
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }

        public static Vector4 operator *(Vector4 v, float s) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;
        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        /// <summary>Roll about Z, then pitch about X, then yaw about Y (radians).</summary>
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            float sy = (float)Math.Sin(yaw * 0.5f), cy = (float)Math.Cos(yaw * 0.5f);
            float sp = (float)Math.Sin(pitch * 0.5f), cp = (float)Math.Cos(pitch * 0.5f);
            float sr = (float)Math.Sin(roll * 0.5f), cr = (float)Math.Cos(roll * 0.5f);
            return new Quaternion(
                cy * sp * cr + sy * cp * sr,
                sy * cp * cr - cy * sp * sr,
                cy * cp * sr - sy * sp * cr,
                cy * cp * cr + sy * sp * sr);
        }
    }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector4 v) { Normal = new Vector3(v.X, v.Y, v.Z); D = v.W; }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1; return m; }
        }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            Matrix m = Identity;
            m.Translation = position;
            return m;
        }

        public static Matrix CreateScale(float scale)
        {
            Matrix m = Identity;
            m.M11 = m.M22 = m.M33 = scale;
            return m;
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            Quaternion q = Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll);
            float x = q.X, y = q.Y, z = q.Z, w = q.W;
            Matrix m = Identity;
            m.M11 = 1 - 2 * (y * y + z * z); m.M12 = 2 * (x * y + w * z); m.M13 = 2 * (x * z - w * y);
            m.M21 = 2 * (x * y - w * z); m.M22 = 1 - 2 * (x * x + z * z); m.M23 = 2 * (y * z + w * x);
            m.M31 = 2 * (x * z + w * y); m.M32 = 2 * (y * z - w * x); m.M33 = 1 - 2 * (x * x + y * y);
            return m;
        }

        /// <summary>Right-handed view matrix: the camera looks down its -Z.</summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
            m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
            m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
            m.M41 = -Vector3.Dot(x, cameraPosition);
            m.M42 = -Vector3.Dot(y, cameraPosition);
            m.M43 = -Vector3.Dot(z, cameraPosition);
            return m;
        }

        /// <summary>Right-handed projection, depth 0 at the near plane and 1 at the far plane.</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio,
            float nearPlaneDistance, float farPlaneDistance)
        {
            // No argument is checked in this stub; XNA throws ArgumentOutOfRangeException for a
            // field of view outside 0 to Pi, for a near or far distance that is not positive, and
            // for a near distance not below the far one.
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            m.M34 = -1;
            m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return m;
        }

        public static Matrix Transpose(Matrix m)
        {
            float[] a = m.ToArray(), t = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[c * 4 + r] = a[r * 4 + c];
            return FromArray(t);
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
        public static Matrix Invert(Matrix m)
        {
            float[] a = m.ToArray(), inv = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                for (int k = 0; k < 4; k++)
                {
                    float s = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = s;
                    s = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = s;
                }
                float d = 1f / a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] *= d; inv[c * 4 + k] *= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = a[r * 4 + c];
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return FromArray(inv);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return FromArray(r);
        }

        private float[] ToArray()
        {
            return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        private static Matrix FromArray(float[] a)
        {
            Matrix m;
            m.M11 = a[0]; m.M12 = a[1]; m.M13 = a[2]; m.M14 = a[3];
            m.M21 = a[4]; m.M22 = a[5]; m.M23 = a[6]; m.M24 = a[7];
            m.M31 = a[8]; m.M32 = a[9]; m.M33 = a[10]; m.M34 = a[11];
            m.M41 = a[12]; m.M42 = a[13]; m.M43 = a[14]; m.M44 = a[15];
            return m;
        }
    }

    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Left { get { return X; } }
        public int Top { get { return Y; } }
        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
    }

    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(Color rgb, byte a) : this(rgb.R, rgb.G, rgb.B, a) { }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color DeepSkyBlue { get { return new Color(0, 191, 255); } }
        public static Color FloralWhite { get { return new Color(255, 250, 240); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Khaki { get { return new Color(240, 230, 140); } }
        public static Color LightSkyBlue { get { return new Color(135, 206, 250); } }
        public static Color LimeGreen { get { return new Color(50, 205, 50); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color SkyBlue { get { return new Color(135, 206, 235); } }
        public static Color Violet { get { return new Color(238, 130, 238); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
    }

    #region Game loop

    public class GameTime
    {
        private TimeSpan m_ElapsedGameTime;
        private TimeSpan m_TotalGameTime;

        /// <summary>
        /// This stub keeps only the game times; the real-time arguments are dropped, unlike XNA
        /// 3.1, whose GameTime also reports TotalRealTime, ElapsedRealTime and IsRunningSlowly.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime,
                        TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            m_TotalGameTime = totalGameTime;
            m_ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get { return m_ElapsedGameTime; } }
        public TimeSpan TotalGameTime { get { return m_TotalGameTime; } }
    }

    /// <summary>Handed to content managers; nothing registers a service in the game.</summary>
    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Every type gives null in this stub, since nothing can be registered; XNA's container
        /// returns the service registered for that type with AddService.
        /// </summary>
        public object GetService(Type type) { return null; }
    }

    public class GameComponent
    {
        private Game m_Game;

        public GameComponent(Game game) { m_Game = game; }

        public Game Game { get { return m_Game; } }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }

        internal void Unload() { UnloadContent(); }
    }

    /// <summary>
    /// The game's components. Until the game is initialised they wait to be initialised by
    /// Game.Initialize; afterwards each one is initialised when it is added.
    /// </summary>
    public class GameComponentCollection : Collection<GameComponent>
    {
        internal List<GameComponent> m_Pending = new List<GameComponent>();
        internal bool m_bInitializeOnAdd;

        internal GameComponentCollection() { }

        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (m_bInitializeOnAdd)
                item.Initialize();
            else
                m_Pending.Add(item);
        }
    }

    public class GraphicsDeviceManager
    {
        private GraphicsDevice m_Device;

        public GraphicsDeviceManager(Game game)
        {
            game.m_GraphicsManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool PreferMultiSampling { get; set; }
        public GraphicsDevice GraphicsDevice { get { return m_Device; } }

        public void ApplyChanges()
        {
            // Each call builds a new GraphicsDevice from the preferred settings in this stub; XNA
            // keeps one device and resets it.
            m_Device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight, PreferMultiSampling);
        }
    }

    /// <summary>
    /// Runs the game on the console: Run initialises, then reads the console pad (standard
    /// input, one line at a time) and runs frames of fixed 1/60 s game time, each an Update and
    /// a Draw, until Exit is called or the input ends.
    /// </summary>
    public class Game : IDisposable
    {
        private static readonly TimeSpan s_FrameTime = TimeSpan.FromTicks(166667);

        internal GraphicsDeviceManager m_GraphicsManager;
        private GameServiceContainer m_Services = new GameServiceContainer();
        private GameComponentCollection m_Components = new GameComponentCollection();
        private ContentManager m_Content;
        private TimeSpan m_TotalGameTime = TimeSpan.Zero;
        private bool m_bExiting;

        public Game()
        {
            m_Content = new ContentManager(m_Services, "");
        }

        public ContentManager Content { get { return m_Content; } }
        public GameComponentCollection Components { get { return m_Components; } }
        public GameServiceContainer Services { get { return m_Services; } }
        public GraphicsDevice GraphicsDevice
        {
            get { return m_GraphicsManager == null ? null : m_GraphicsManager.GraphicsDevice; }
        }
        /// <summary>
        /// Always true in this stub; XNA reports whether the game window is the active one.
        /// </summary>
        public bool IsActive { get { return true; } }

        public void Exit() { m_bExiting = true; }

        /// <summary>Game time runs in fixed steps here, so there is nothing to catch up.</summary>
        public void ResetElapsedTime() { }

        /// <summary>Nothing is held that needs releasing.</summary>
        public void Dispose() { }

        protected virtual void Initialize()
        {
            while (m_Components.m_Pending.Count > 0)
            {
                GameComponent component = m_Components.m_Pending[0];
                m_Components.m_Pending.RemoveAt(0);
                component.Initialize();
            }
            m_Components.m_bInitializeOnAdd = true;
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Every component is updated in the order it was added in this stub; XNA skips
            // components whose Enabled is false and sorts them by UpdateOrder. Updating a copy of
            // the list lets a component add another during the pass.
            foreach (GameComponent component in new List<GameComponent>(m_Components))
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // Every drawable component draws in the order added in this stub; XNA skips those
            // whose Visible is false and sorts them by DrawOrder.
            foreach (GameComponent component in new List<GameComponent>(m_Components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                    drawable.Draw(gameTime);
            }
        }

        public void Run()
        {
            if (GraphicsDevice == null && m_GraphicsManager != null)
                m_GraphicsManager.ApplyChanges();
            m_bExiting = false;
            Initialize();
            m_Components.m_bInitializeOnAdd = true;

            string line;
            while (!m_bExiting && (line = Console.In.ReadLine()) != null)
                RunConsoleLine(line.Trim());

            foreach (GameComponent component in new List<GameComponent>(m_Components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                    drawable.Unload();
            }
            UnloadContent();
        }

        private void RunFrame()
        {
            m_TotalGameTime += s_FrameTime;
            GameTime gameTime = new GameTime(m_TotalGameTime, s_FrameTime, m_TotalGameTime, s_FrameTime);
            Update(gameTime);
            Draw(gameTime);
            FrameLog.EndFrame();
        }

        /// <summary>
        /// One line of the console pad: "show", "signout", or
        /// "[N] [Button ...] [Left=x,y] [Right=x,y]" (hold for N frames, then one frame released).
        /// </summary>
        private void RunConsoleLine(string line)
        {
            if (line == "show")
            {
                FrameLog.Show(Console.Out);
                return;
            }
            if (line == "signout")
            {
                SignedInGamer.SignOut(PlayerIndex.One);
                return;
            }

            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            bool bHeld = false;
            Buttons buttons = 0;
            Vector2 left = Vector2.Zero, right = Vector2.Zero;
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                Buttons button;
                bool bRead = true;
                if (i == 0 && char.IsDigit(word[0]))
                    bRead = int.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out frames);
                else if (word.StartsWith("Left="))
                    bRead = ReadStick(word.Substring(5), out left);
                else if (word.StartsWith("Right="))
                    bRead = ReadStick(word.Substring(6), out right);
                else if (char.IsLetter(word[0]) && Enum.TryParse(word, false, out button) &&
                         Enum.IsDefined(typeof(Buttons), button))
                    buttons |= button;
                else
                    bRead = false;

                if (!bRead)
                {
                    Console.Error.WriteLine("console pad: cannot read '" + word + "' in: " + line);
                    return;
                }
                bHeld |= (i > 0 || !char.IsDigit(word[0]));
            }

            buttons |= StickButtons(left, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight,
                                    Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown);
            buttons |= StickButtons(right, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight,
                                    Buttons.RightThumbstickUp, Buttons.RightThumbstickDown);

            for (int i = 0; i < frames && !m_bExiting; i++)
            {
                GamePad.SetConsoleState(buttons, left, right);
                RunFrame();
            }
            GamePad.SetConsoleState(0, Vector2.Zero, Vector2.Zero);
            if (bHeld && frames > 0 && !m_bExiting)
                RunFrame();
        }

        private static bool ReadStick(string text, out Vector2 stick)
        {
            stick = Vector2.Zero;
            string[] parts = text.Split(',');
            return parts.Length == 2 &&
                   float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out stick.X) &&
                   float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out stick.Y) &&
                   Math.Abs(stick.X) <= 1 && Math.Abs(stick.Y) <= 1;
        }

        /// <summary>A stick past half way also presses its direction button, as on a real pad.</summary>
        private static Buttons StickButtons(Vector2 stick, Buttons left, Buttons right, Buttons up, Buttons down)
        {
            Buttons buttons = 0;
            if (stick.X < -0.5f) buttons |= left;
            if (stick.X > 0.5f) buttons |= right;
            if (stick.Y > 0.5f) buttons |= up;
            if (stick.Y < -0.5f) buttons |= down;
            return buttons;
        }
    }

    #endregion
}
