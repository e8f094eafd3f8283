/*
 * Builds a level's ground and fills it with objects, either procedurally from a level index or
 * from an XML file, and can write the current level back to XML. Generation turns the index into a
 * cDifficulty and walks a random polyline of ground points. It hands that polyline to the Ferr2D
 * terrain, then raycasts straight down onto the terrain collider to place decorations, an optional
 * landmark and obstacle runs. Loading rebuilds the terrain from stored points and recreates
 * decorations, obstacles and the finish from Resources prefabs. saveLevel and the start getters
 * read state that only a create method sets.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Describes one obstacle prefab; generateObstacles reads only prefab and length.
/// </summary>
[Serializable]
public class cObstacles
{
    public GameObject prefab;
	public float difficulty;
	public Vector3 scale;
	/// <summary>
	/// When non-zero, replaces the collider's width as the horizontal span the obstacle occupies on
	/// the ground.
	/// </summary>
	public float length;
    public string name = "#";
}

[Serializable]
public class cObstaclesPack
{
    /// <summary>
    /// generateObstacles picks entries uniformly at random, with no weighting.
    /// </summary>
    public cObstacles[] m_obstacles;
}

[Serializable]
public class cDecoration
{
    public GameObject m_prefab;
	public float m_angMin;
	public float m_angMax;
    /// <summary>
    /// Relative chance of being picked; cDecorationsPack.init turns the weights into probabilities.
    /// </summary>
    public float m_weight = 1;

    public float m_scaleMin = 1;
    public float m_scaleMax = 1;


    /// <summary>
    /// Returns m_angMin when both bounds are equal, otherwise a uniform float between them, used as
    /// the z rotation in degrees.
    /// </summary>
    public float getRandomAngle()
    {
        float ang = m_angMin;
        if (m_angMin != m_angMax)
        {
            ang = UnityEngine.Random.Range(m_angMin, m_angMax);
        }
        return ang;
    }

    public float getRandomScale()
    {
        float scale = m_scaleMin;
        if (m_scaleMin != m_scaleMax)
        {
            scale = UnityEngine.Random.Range(m_scaleMin, m_scaleMax);
        }

        return scale;
    }
}

[Serializable]
public class cDecorationsPack
{
    public cDecoration[] m_decor;
    /// <summary>
    /// Filled by init with normalised weights and read by getRandomDecoration, so init must run
    /// first, and again whenever m_decor changes.
    /// </summary>
    private float[] m_decorProbs;

    /// <summary>
    /// Range of horizontal gaps between successive decoration placement attempts.
    /// </summary>
    public float m_decorMin = 0.7f;
    public float m_decorMax = 1f;

    /// <summary>
    /// Sorting order given to every sprite renderer of each placed decoration.
    /// </summary>
    public int m_zOrder = 5;

	/// <summary>
	/// Offset added to the ground hit point when positioning a decoration.
	/// </summary>
	public Vector3 m_PosDelta = new Vector3(0, 0, 0);

    /// <summary>
    /// Divides each weight by the total, so weights 1 and 3 become 0.25 and 0.75. If every weight
    /// is zero, each entry becomes NaN, no slice matches later, and getRandomDecoration returns the
    /// first decoration.
    /// </summary>
    public void init()
    {
		m_decorProbs = new float[m_decor.Length];

        float summ = 0;
        foreach (cDecoration obj in m_decor)
        {
            summ += obj.m_weight;
        }

        for (int i = 0; i < m_decorProbs.Length; i++)
        {
            m_decorProbs[i] = m_decor[i].m_weight / summ;
        }
    }

    /// <summary>
    /// Roulette selection: each entry owns a half-open slice [min, max) of 0..1, laid end to end,
    /// and the random draw picks the slice it lands in. With 0.25 and 0.75, a draw of 0.4 lies in
    /// [0.25, 1.0) and returns the second entry.
    /// </summary>
    public cDecoration getRandomDecoration()
    {
        float rnd = UnityEngine.Random.Range(0f, 1f);

        float min = 0f;
        float max = 0f;
        // Fallback for a draw that no slice contains, such as exactly 1, which the float
        // Random.Range can return, or a total that rounds just below 1.
        cDecoration res = m_decor[0];

        for (int i = 0; i < m_decorProbs.Length; i++)
        {
            max = min + m_decorProbs[i];
            if (rnd >= min && rnd < max)
            {
                res = m_decor[i];
                break;
            }

            min += m_decorProbs[i];
        }

        return res;
    }
    
}

[Serializable]
public class cPhysicObject
{
	public GameObject m_prefab;
	public float m_weight = 1;
}

[Serializable]
public class cPhysicObjectPack
{
	public cPhysicObject[] m_objs;

	/// <summary>
	/// Normalised weights from init, used by getRandomObject with the same slice scheme as
	/// cDecorationsPack.
	/// </summary>
	private float[] m_probs;
	/// <summary>
	/// Default spacing range for physics objects, replaced by the cDifficulty values when
	/// overridePhysicsObjects is set.
	/// </summary>
	public float m_minDist = 2;
	public float m_maxDist = 5;

	public void init()
	{
		m_probs = new float[m_objs.Length];
		float summ = 0;
		foreach( cPhysicObject obj in m_objs)
		{
			summ += obj.m_weight;
		}
		for(int i=0; i< m_probs.Length; i++ )
		{
			m_probs[i] = m_objs[i].m_weight / summ;
		}
	}

	public cPhysicObject getRandomObject()
	{
		float rnd = UnityEngine.Random.Range(0f, 1f);
		
		float min = 0f;
		float max = 0f;
		cPhysicObject res = m_objs[0];
		
		for(int i=0; i < m_probs.Length; i++)
		{
			max = min + m_probs[i];
			if (rnd >= min && rnd < max)
			{
				res = m_objs[i];
				break;
			}
			
			min += m_probs[i];
		}
		
		return res;		
	}
}

[Serializable]
public class cEyeCandy
{
	/// <summary>
	/// Level index at which this landmark prefab appears; isEyeCandyLevel requires an exact match.
	/// </summary>
	public int m_level;
	public GameObject m_prefab;
}

/// <summary>
/// createDifficultyObject sets the hill and obstacle fields and leaves overridePhysicsObjects and
/// the physics distances at these defaults.
/// </summary>
[Serializable]
public class cDifficulty
{
	public bool overridePhysicsObjects = false;

	public float levelLength = 1000;
	public float minDist = 10;
	public float maxDist = 30;
	/// <summary>
	/// Largest slope angle, in degrees, for one terrain step, applied either up or down.
	/// </summary>
	public float ang = 30;
	public float obstMinDist = 50;
	public float obstMaxDist = 100;
	public int minObstSegments = 1;
	public int maxObstSegments = 5;

	public float physicsMinDist = 50;
	public float physicsMaxDist = 100;
}

public class cLevelGenerator : MonoBehaviour 
{
    public Ferr2DT_PathTerrain m_terrain;
    public GameObject m_background;
    public GameObject m_start;
    public GameObject m_finish;
	/// <summary>
	/// Only the RGB of the entry at m_curTint is used; the resulting colours always have alpha 1.
	/// </summary>
	public Color[] m_tintColors;
	public int m_curTint;

	public cEyeCandy[] m_eyeCandies;

	public cPhysicObjectPack m_physicsObjects;

    public cDecorationsPack m_inFrontDecors;
    public cDecorationsPack m_behindDecors;

    public cObstaclesPack m_slopesObstacles;
    public cObstaclesPack m_middleObstacles;
    public cObstaclesPack m_singleObstacles;

    /// <summary>
    /// Parents for generated or loaded objects. saveLevel reads their children, so they must exist
    /// before saving.
    /// </summary>
    private GameObject m_decorContainer;
    private GameObject m_obstaclesContainer;
	private GameObject m_physicsObjectsContainer;
    /// <summary>
    /// Surface points of the current level, set by either create method and read by saveLevel and
    /// the start-position getters.
    /// </summary>
    private List<Vector2> m_groundPoints;
	

	/// <summary>
	/// X range of the flat landmark segment. Both start at 0 and are set only when a landmark level
	/// is generated. Every placement loop begins past x 0, so on a fresh instance without a
	/// landmark their skip checks never match.
	/// </summary>
	private float m_eyeCandyStart;
	private float m_eyeCandyEnd;

	/// <summary>
	/// Level index kept so that generateDecorations can look up the landmark again.
	/// </summary>
	private int m_curDifficulty;

    void Start() 
	{
    }
	
	public void createLevel_GenerateNew(int lvlIndex)
	{
		m_groundPoints = generateNewLevel(lvlIndex);
	}
	
	public void createLevel_LoadFromFile(int lvlIndex, bool isFromResourceFolder)
	{
		// Builds a two-digit name for single-digit indexes: 7 gives level07, and 12 gives level12.
		string level = "level";
		if(lvlIndex<10)
			level +="0";
		level +=lvlIndex;
		Debug.Log("LOAD LEVEL: "+level+" From Resources: "+isFromResourceFolder);

        m_groundPoints = loadLevel(level, isFromResourceFolder);

        // The start marker goes 50 units right of the first ground point. If the file is
        // missing, loadLevel returns null and the marker stays where it is.
        if (m_groundPoints == null)
            return;
        m_start.transform.position = new Vector3( m_groundPoints[0].x + 50, m_groundPoints[0].y, 0);
    }

    private List<Vector2> generateNewLevel(int lvlIndex)
    {
        List<Vector2> path = new List<Vector2>();

		Debug.Log("GENERATE LEVEL: "+lvlIndex);

		m_curDifficulty = lvlIndex;
		cDifficulty diff = createDifficultyObject(m_curDifficulty);
		cEyeCandy eyeCandy = isEyeCandyLevel(m_curDifficulty);
		
		float plainSize = 50f;
        float finishSize = 100f;

        // Three flat points give a 100-unit run-up, from x 0 to 100, before the hills begin.
        path.Add(new Vector2(0, 0));
        path.Add(new Vector2(50, 0));
		path.Add(new Vector2(50 + plainSize, 0));
        
        // Lowest y seen, starting at 0, so the background is never placed above the run-up.
        float minY = 0;

        float curMinDist = diff.minDist;
        float curMaxDist = diff.maxDist;
        float curAng = diff.ang;

		// curx sums the random step widths starting from 0, not from the run-up's end, so the
		// hills extend about levelLength units beyond x 100.
		float curx = 0;
		bool isEyeCandy = false;
		while (curx < diff.levelLength)
		{
			Vector2 lastPoint = path[path.Count - 1];
			
			Vector2 p = new Vector2(0, 0);
			int dir = 1;
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				dir = -1;
            }

			// Each step moves right by x and rises or falls by x·tan(A), where A is up to curAng
			// degrees with a random sign. For x 20 and A -10, the point drops about 3.53.
			float x = UnityEngine.Random.Range(curMinDist, curMaxDist);
			float A = UnityEngine.Random.Range(0, curAng) * dir;
			float y = x * Mathf.Tan(A * Mathf.PI / 180);
			
			p.x = lastPoint.x + x;
			p.y = lastPoint.y + y;

			// Once curx reaches half the length minus half of w, one step is replaced by a flat
			// 20-unit segment for the landmark and its x range is recorded. isEyeCandy limits this
			// to once per level.
			float w = 20;
			if(eyeCandy != null && !isEyeCandy)
			{
				if(curx >= (diff.levelLength/2)-w/2 )
				{
					p.x = lastPoint.x + w;
					p.y = lastPoint.y;
					m_eyeCandyStart = lastPoint.x;
					m_eyeCandyEnd = p.x;
					isEyeCandy = true;
				}
			}
			
			

			if (p.y < minY)
			{
				minY = p.y;
			}

			path.Add(p);
			curx += x;
		}
		
		
		Vector3 backgroundPos = m_background.transform.position;
		backgroundPos.y = minY;
		m_background.transform.position = backgroundPos;

		// Computed before the final 100-unit flat stretch is appended, so path's last point is
		// still the last hill point and the finish lands 25 units into that stretch.
		m_finish.transform.position = new Vector3( path[path.Count-1].x + finishSize*0.25f, path[path.Count-1].y, 0 );

		path.Add(new Vector2(path[path.Count - 1].x + finishSize, path[path.Count - 1].y));
        // The terrain must exist before the placement passes, because each of them finds the
        // ground by raycasting onto its collider.
        buildTerrainByPoints(path);

        
        m_decorContainer = new GameObject();
        m_decorContainer.name = "Decorations";
        generateDecorations(path, m_inFrontDecors);
        // Only the behind pass places the landmark, so it appears once; both passes share the same
        // container.
        generateDecorations(path, m_behindDecors, true);

        generateObstacles(path, m_slopesObstacles, m_middleObstacles, m_singleObstacles, diff);

		m_start.transform.position = new Vector3(path[0].x + 50,path[0].y, 0);
        return path;
    }

	/// <summary>
	/// Walks along x from 20 units past the second point in random steps from the pack's range, and
	/// drops each decoration onto the ground with a downward ray. Positions inside the landmark
	/// segment are skipped.
	/// </summary>
	private void generateDecorations(List<Vector2> path, cDecorationsPack decPack, bool needEyeCandy = false)
    {
        decPack.init();

        float curLength = path[1].x + 20;

        while (true)
        {
            curLength += UnityEngine.Random.Range(decPack.m_decorMin, decPack.m_decorMax);

            if (curLength > path[path.Count - 1].x)
            {
                break;
            }
			
			// ignore decorations for eyecandy area
			if(curLength>=m_eyeCandyStart && curLength<=m_eyeCandyEnd)
				continue;

            // The ray starts at y 1000 and runs 10000 units down, so ground outside y -9000..1000
            // is not found and is only logged.
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(curLength, 1000), new Vector2(0, -1), 10000);
            if (hit.collider)
            {
                // get decoration
                cDecoration dec = decPack.getRandomDecoration();
                float ang = dec.getRandomAngle();
                float scale = dec.getRandomScale();

                GameObject decoration = Instantiate(dec.m_prefab) as GameObject;

                decoration.transform.parent = m_decorContainer.transform;
                decoration.transform.eulerAngles = new Vector3(0, 0, ang);
                decoration.transform.localScale = new Vector3(scale, scale, scale);

                SpriteRenderer[] spr = decoration.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in spr)
                {

                    s.color = new Color(m_tintColors[m_curTint].r, m_tintColors[m_curTint].g, m_tintColors[m_curTint].b);
                    s.sortingOrder = decPack.m_zOrder;
                }

				Vector3 pos = hit.point;
				pos+=decPack.m_PosDelta;
				
				decoration.transform.position = pos;
            }
            else
            {
                Debug.Log("ERROR RAYCAST!");
            }
        }
		
		
		cEyeCandy eyeCandy = isEyeCandyLevel(m_curDifficulty);
		if(eyeCandy!=null && needEyeCandy)
		{
			// The landmark goes on the ground at the middle of its flat segment.
			float x = (m_eyeCandyStart + m_eyeCandyEnd)/ 2;
			
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(x, 1000), new Vector2(0, -1), 10000);
			if (hit.collider)
			{
				GameObject eyeCandyObject = Instantiate(eyeCandy.m_prefab) as GameObject;
				
				// The prefix carries into saveLevel's prefab name: a prefab named P is saved as
				// EyeCandies/P, which loadLevel resolves under Worlds/#Decorations/EyeCandies/.
				eyeCandyObject.name = "EyeCandies/"+eyeCandyObject.name;
				eyeCandyObject.transform.parent = m_decorContainer.transform;
				eyeCandyObject.transform.position = hit.point;

				SpriteRenderer[] spr = eyeCandyObject.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer s in spr)
				{
				}
			}
		}
    }

    /// <summary>
    /// Places runs of obstacles end to end, from the second path point up to the second-to-last
    /// one, which keeps the final flat stretch clear. A zero obstMaxDist disables obstacles.
    /// </summary>
    private void generateObstacles(List<Vector2> path, cObstaclesPack slopes, cObstaclesPack middle, cObstaclesPack single, cDifficulty diff)
    {
		if( diff.obstMaxDist == 0 ) 
		{
			return;
		}
        
		m_obstaclesContainer = new GameObject();
        m_obstaclesContainer.name = "Obstacles";

        float curLength = path[1].x;
		float lenghtEnd = path[ path.Count-2 ].x;
		
		// Set after a run is rejected for steep ground. The next attempt then moves only 1 unit
		// instead of a full random gap, probing forward until the ground is flat enough.
		bool isRepeatOperation = false;

		int middleIndex = -1;
        while (true)
        {
			if(!isRepeatOperation )
				curLength += UnityEngine.Random.Range(diff.obstMinDist, diff.obstMaxDist);
			else
				curLength+=1;
				
            // Stops past the last hill point. A run that would start inside the landmark segment
            // is moved to just past that segment.
            if (curLength > lenghtEnd)
            {
                break;
            }

			// ignore obstacles for eyecandy area
			if(curLength>=m_eyeCandyStart && curLength<=m_eyeCandyEnd)
				curLength = m_eyeCandyEnd+1;


			// Integer Random.Range excludes its upper bound. With maxObstSegments 5, a run has 1
			// to 4 pieces; with 1 or 2, it always has exactly 1.
			int segments = UnityEngine.Random.Range(diff.minObstSegments, diff.maxObstSegments);
			isRepeatOperation = false;
			middleIndex = -1;
			for (int i = 0; i < segments; i++)
			{
				if(curLength> lenghtEnd)
				{
					break;
				}
				
                // A run starts with a slope piece, or with a single piece when it has only one
                // segment. Later pieces come from middle and never repeat the previous middle
                // index.
                cObstacles obst = null;
				float scaleDelta = 1;

				//getting obstacles
				if (i == 0)
                {
                    obst = slopes.m_obstacles[UnityEngine.Random.Range(0, slopes.m_obstacles.Length)];
					if(segments == 1 )
						obst = single.m_obstacles[UnityEngine.Random.Range(0, single.m_obstacles.Length)];
				}
                else
                {
					int idx = UnityEngine.Random.Range(0, middle.m_obstacles.Length);
					while( idx==middleIndex ) idx = UnityEngine.Random.Range(0, middle.m_obstacles.Length);
						
					middleIndex = idx;					
					
					obst = middle.m_obstacles[idx];
                }
                GameObject obstacle = Instantiate(obst.prefab) as GameObject;
				
                Collider2D col = obstacle.GetComponent<Collider2D>();
                // The footprint is the collider's world width, unless the obstacle defines a
                // length.
                float colSize = col.bounds.size.x* scaleDelta;
				if(obst.length!= 0)
				{
					colSize = obst.length;
				}

                float startX = curLength;
                float endX = curLength + colSize;

                // Rays at both ends of the footprint find the ground there, and the angle between
                // the two hits becomes the obstacle's tilt.
                RaycastHit2D hitStart = Physics2D.Raycast(new Vector2(startX, 1000), new Vector2(0, -1), 10000);
                RaycastHit2D hitEnd = Physics2D.Raycast(new Vector2(endX, 1000), new Vector2(0, -1), 10000);

                // acos of the horizontal distance over the straight-line distance gives the slope
                // in degrees, negated when the end is lower. From (100,0) to (110,10): 10/14.14 is
                // 0.707, giving 45.
                float tilt = (hitEnd.point.x - hitStart.point.x) / (hitEnd.point - hitStart.point).magnitude;
                tilt = ((Mathf.Acos(tilt) / Mathf.PI) * 180);
                if (hitEnd.point.y < hitStart.point.y)
                {
                    tilt = -tilt;
                }
				
				bool isRepeat= false;
				// Rejects tilts steeper than 25 degrees either way, or steeper than 15 degrees
				// going uphill.
				if( Mathf.Abs(tilt)>25 || (Mathf.Abs(tilt)>15 && hitEnd.point.y > hitStart.point.y) )
				{
					// Destroy takes effect only after the current frame, so the rejected piece is
					// deactivated in the meantime.
					obstacle.SetActive(false);
					isRepeat = true;
				}
				
                obstacle.transform.parent = m_obstaclesContainer.transform;
				
				Vector3 pos = hitStart.point;
				
				obstacle.transform.position = pos;
                obstacle.transform.eulerAngles = new Vector3(0, 0, tilt);
                                
                // Advancing by the footprint puts the next piece directly after this one.
                curLength += colSize;

				if(isRepeat )
				{
					// A rejection abandons the rest of the run; pieces already placed in it stay.
					isRepeatOperation = true;
					Destroy(obstacle);
					break;
				}
			}
        }
    }

	/// <summary>
	/// Scatters weighted random objects between the fifth point and the third-from-last point,
	/// dropping each one 50 units above its ground hit. A zero maxDist disables this.
	/// </summary>
	private void generatePhysicsObjects(List<Vector2> path, cPhysicObjectPack pack, cDifficulty diff)
	{
		pack.init();
		
		float minDist;
		float maxDist;
		if(diff.overridePhysicsObjects)
		{
			minDist = diff.physicsMinDist;
			maxDist = diff.physicsMaxDist;
		}
		else
		{
			minDist = pack.m_minDist;
			maxDist = pack.m_maxDist;
		}
		
		if(maxDist == 0 ) 
		{
			return;
		}
		
		m_physicsObjectsContainer = new GameObject();
		m_physicsObjectsContainer.name = "Physics Objects";
		
		float curLength = path[4].x;
		float lenghtEnd = path[ path.Count-3 ].x;
		
		while (true)
		{
			curLength += UnityEngine.Random.Range(minDist, maxDist);
			
			if (curLength > lenghtEnd)
			{
				break;
			}
			
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(curLength, 1000), new Vector2(0, -1), 10000);
			if (hit.collider)
			{
				cPhysicObject physicObject = pack.getRandomObject();

				GameObject obj = Instantiate(physicObject.m_prefab) as GameObject;
				obj.transform.parent = m_physicsObjectsContainer.transform;
				
				SpriteRenderer[] spr = obj.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer s in spr)
				{
					s.color = new Color(m_tintColors[m_curTint].r, m_tintColors[m_curTint].g, m_tintColors[m_curTint].b);
				}
				
				Vector3 pos = hit.point;
				pos.y+=50;
				obj.transform.position = pos;
			}
			else
			{
				Debug.Log("ERROR RAYCAST!");
			}
		}
		
	}

    /// <summary>
    /// Wraps the surface into a closed outline: a bottom-left corner, then the surface points from
    /// left to right, then a bottom-right corner. Both corners sit 20 units below the lowest point.
    /// </summary>
    private void buildTerrainByPoints(List<Vector2> path)
    {
        float minY = path[0].y;
        foreach (Vector2 v in path)
        {
            if (v.y < minY)
            {
                minY = v.y;
            }
        }

        Vector2 first = new Vector2(path[0].x, minY - 20);
        Vector2 last = new Vector2(path[path.Count - 1].x, minY - 20);

        m_terrain.smoothPath = true;
        m_terrain.ClearPoints();

        m_terrain.AddPoint(first, -1, Ferr.PointType.Sharp);
        foreach (Vector2 v in path)
        {
            m_terrain.AddPoint(v, -1, Ferr.PointType.Sharp);
        }
        m_terrain.AddPoint(last, -1, Ferr.PointType.Sharp);

        m_terrain.vertexColor = new Color(m_tintColors[m_curTint].r, m_tintColors[m_curTint].g, m_tintColors[m_curTint].b);
    }

	/// <summary>
	/// Writes the layout that loadLevel expects. loadLevel reads attributes by position, so their
	/// order here must match its indices. It also appends .xml when reading from disk, so filename
	/// needs that extension to be read back. Numbers are written and parsed in the current
	/// culture's format.
	/// </summary>
	public void saveLevel(string filename)
	{
        StreamWriter sw = new StreamWriter("LevelsXml/"+filename);

        sw.WriteLine("<?xml version='1.0' encoding='windows-1251'?>");
        sw.WriteLine("<data>\n");

        sw.WriteLine("<finishPos x='" + m_finish.transform.position.x + "' y='" + m_finish.transform.position.y + "' z='" + m_finish.transform.position.z + "' />");

        sw.WriteLine("<landscape>");
        foreach( Vector2 v in m_groundPoints)
        {
            string s = "<p x = '" + v.x + "' y='" + v.y + "' />";
            sw.WriteLine(s);
        }
        sw.WriteLine("</landscape>\n");

        sw.WriteLine("<obstacles>");
        for (int i = 0; i < m_obstaclesContainer.transform.childCount; i++)
        {
            Transform obstacle = m_obstaclesContainer.transform.GetChild(i);
            string str = "<obst";
            str += " x='" + obstacle.position.x + "' y='" + obstacle.position.y + "' z='" + obstacle.position.z + "'";
            str += " ang= '" + obstacle.eulerAngles.z + "'";
			// Prefab paths are instance names without (Clone). loadLevel resolves obstacles under
			// Worlds/ and decorations under Worlds/#Decorations/.
			str += " prefab='"+obstacle.name.Replace("(Clone)", string.Empty)+"'";
            str += "/>";

            sw.WriteLine(str);
        }
        sw.WriteLine("</obstacles>");

        sw.WriteLine("<decor>");
        for (int i = 0; i < m_decorContainer.transform.childCount; i++)
        {
            Transform decoration = m_decorContainer.transform.GetChild(i);

			// Only the root sprite's sorting order is stored, or 0 when the root has no sprite.
			SpriteRenderer spr = decoration.GetComponent<SpriteRenderer>();
			int layer = 0;
			if (spr)
			{
				layer = spr.sortingOrder;
			}

            string str = "<dec";
            str += " x='" + decoration.position.x + "' y='" + decoration.position.y + "' z='" + decoration.position.z + "'";
            str += " ang= '" + decoration.eulerAngles.z + "' scale= '"+decoration.localScale.x+"'";
			str += " prefab='"+decoration.name.Replace("(Clone)", string.Empty)+"'";
            str += " sortingOrder='" + layer + "'";
            str += "/>";

            sw.WriteLine(str);
        }
        sw.WriteLine("</decor>\n");

        sw.WriteLine("</data>");

        sw.Close();
	}

    /// <summary>
    /// Resources paths omit the extension, while the disk path adds .xml. A missing disk file or
    /// resource returns null.
    /// </summary>
    private List<Vector2> loadLevel(string filename, bool fromResources)
    {
        string fileData = string.Empty;
        if (fromResources)
        {
            TextAsset binData = Resources.Load("LevelsXml/" + filename) as TextAsset;
            if (binData == null)
                return null;
            fileData = binData.text;
        }
        else
        {
            StreamReader sr = null;

            try
            {
                sr = new StreamReader("LevelsXml/" + filename + ".xml");
            }
            catch (FileNotFoundException )
            {
                return null;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException )
            {
                return null;
            }

            while (!sr.EndOfStream)
            {
                fileData += sr.ReadLine() + "\n";
            }

            sr.Close();
        }

        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched during parsing.
        doc.XmlResolver = null;
        doc.LoadXml(fileData);

        List<Vector2> path = new List<Vector2>();

        float minY = 0;

        // Attributes are read by position: p is x, y; dec is x, y, z, ang, scale, prefab,
        // sortingOrder; obst is x, y, z, ang, prefab; finishPos is x, y, z.
        XmlNodeList landscapeNodes = doc.GetElementsByTagName("landscape")[0].ChildNodes;
        foreach (XmlNode node in landscapeNodes)
        {
            Vector2 vec = new Vector2();
            vec.x = float.Parse(node.Attributes[0].InnerText);
            vec.y = float.Parse(node.Attributes[1].InnerText);

            path.Add(vec);

            if (vec.y < minY)
            {
                minY = vec.y;
            }
        }

        buildTerrainByPoints(path);

        // The background y follows the lowest point, never above 0, as in generation.
        Vector3 backgroundPos = m_background.transform.position;
        backgroundPos.y = minY;
        m_background.transform.position = backgroundPos;

        m_decorContainer = new GameObject();
        m_decorContainer.name = "Decorations";
        XmlNodeList decorNodes = doc.GetElementsByTagName("decor")[0].ChildNodes;
        foreach (XmlNode node in decorNodes)
        {
            Vector3 pos = new Vector3();
            pos.x = float.Parse(node.Attributes[0].InnerText);
            pos.y = float.Parse(node.Attributes[1].InnerText);
            pos.z = float.Parse(node.Attributes[2].InnerText);

            float ang = float.Parse(node.Attributes[3].InnerText);
            Vector3 angle = new Vector3(0, 0, ang);

            float scale = float.Parse(node.Attributes[4].InnerText);
            Vector3 scaleV = new Vector3(scale, scale, scale);

            int sortingOrder = int.Parse(node.Attributes[6].InnerText);

            GameObject obj = Instantiate(Resources.Load("Worlds/#Decorations/" +node.Attributes[5].InnerText) ) as GameObject;
            // The stored path, landmark prefix included, becomes the name that saveLevel writes back.
            obj.name = node.Attributes[5].InnerText;
            obj.transform.position = pos;
            obj.transform.eulerAngles = angle;
            obj.transform.localScale = scaleV;
            obj.transform.parent = m_decorContainer.transform;

            // The sorting order is applied only to a root SpriteRenderer, matching what saveLevel
            // records.
            SpriteRenderer spr = obj.GetComponent<SpriteRenderer>();
            if (spr)
            {
                spr.sortingOrder = sortingOrder;
            }
        }

        m_obstaclesContainer = new GameObject();
        m_obstaclesContainer.name = "Obstacles";
        XmlNodeList obstacleNodes = doc.GetElementsByTagName("obstacles")[0].ChildNodes;
        foreach (XmlNode node in obstacleNodes)
        {
            Vector3 pos = new Vector3();
            pos.x = float.Parse(node.Attributes[0].InnerText);
            pos.y = float.Parse(node.Attributes[1].InnerText);
            pos.z = float.Parse(node.Attributes[2].InnerText);

            float ang = float.Parse(node.Attributes[3].InnerText);
            Vector3 angle = new Vector3(0, 0, ang);

            GameObject obj = Instantiate(Resources.Load("Worlds/" + node.Attributes[4].InnerText)) as GameObject;
            obj.transform.position = pos;
            obj.transform.eulerAngles = angle;
            obj.transform.parent = m_obstaclesContainer.transform;
        }

        // The start marker is not placed here; createLevel_LoadFromFile places it after this
        // method returns.
        XmlNode finishNode = doc.GetElementsByTagName("finishPos")[0];
        Vector3 finishPos = new Vector3();
        finishPos.x = float.Parse(finishNode.Attributes[0].InnerText);
        finishPos.y = float.Parse(finishNode.Attributes[1].InnerText);
        finishPos.z = float.Parse(finishNode.Attributes[2].InnerText);
        m_finish.transform.position = finishPos;

        return path;
    }

	/// <summary>
	/// Clamps the index to 1..30 and interpolates each parameter linearly. Length runs from 800 at
	/// level 1 to 1500 at level 30; level 15 gives about 1137.9.
	/// </summary>
	private cDifficulty createDifficultyObject(int curDiff)
	{
		cDifficulty diff = new cDifficulty();
		
		int minDiff = 1;
		int maxDiff = 30;
		
		if( curDiff<minDiff ) curDiff=minDiff;
		else if( curDiff>maxDiff ) curDiff = maxDiff;
		
		diff.levelLength = lineInterpolate(minDiff, 800, maxDiff, 1500, curDiff);
		
		// Hill parameters stop growing at level 20, so they never reach their level-30 endpoints:
		// minDist tops out at about 23.1, maxDist at 33.1 and ang at 22.1.
		int cappedDiff = curDiff;
		if(cappedDiff > 20) cappedDiff = 20;
		diff.minDist = lineInterpolate(minDiff, 10, maxDiff, 30, cappedDiff);
		diff.maxDist = lineInterpolate(minDiff, 20, maxDiff, 40, cappedDiff);
		diff.ang = lineInterpolate(minDiff, 7, maxDiff, 30, cappedDiff);
		
		// Obstacle gaps use a 1..100 scale capped at level 12, so they shrink only slightly, to
		// about 28.9..57.8. maxObstSegments grows by integer division, from 1 at levels 1-2 to 5
		// at level 12.
		cappedDiff = curDiff;
		if(cappedDiff > 12) cappedDiff = 12;
		diff.obstMinDist = lineInterpolate(minDiff, 30, 100, 20, cappedDiff);
		diff.obstMaxDist = lineInterpolate(minDiff, 60, 100, 40, cappedDiff);

		diff.minObstSegments = 1;
		diff.maxObstSegments = 1+cappedDiff/3;

		string s = "length: "+diff.levelLength;
		s+=" (min: "+diff.minDist+", max: "+diff.maxDist+", ang: "+diff.ang;
		s+=" obst-dist(min, max): ("+diff.obstMinDist+", "+diff.obstMaxDist+")";
		s+=" obst(min, max): ("+diff.minObstSegments+", "+diff.maxObstSegments+")";
		Debug.Log(s);


		return diff;
	}
	
	/// <summary>
	/// Line through (x1, y1) and (x2, y2), clamped to y2 beyond x2; values below x1 are
	/// extrapolated along the line.
	/// </summary>
	private float lineInterpolate(float x1, float y1, float x2, float y2, float x )
	{
		if(x>x2)
			return y2;
		
		float k = (y2-y1)/(x2-x1);
		float b = y1 - k*x1;
		
		return k*x+b;
		
	}
	
	/// <summary>
	/// Returns the first landmark whose m_level equals the index, or null if none does.
	/// </summary>
	private cEyeCandy isEyeCandyLevel(int curDiff)
	{
		for(int i=0; i < m_eyeCandies.Length; i++)
		{
			if(curDiff == m_eyeCandies[i].m_level)
			{
				return m_eyeCandies[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The vehicle starts 50 units right of and 5 units above the first ground point, which is (50,
	/// 5) for a generated level. A create method must have run first.
	/// </summary>
	public Vector3 getStartVehicalPosition()
	{
		return new Vector3( m_groundPoints[0].x +50,m_groundPoints[0].y + 5, 0);
	}
	
	public float getStartX()
	{
		return getStartVehicalPosition().x;
	}

	public float getEndX()
	{
		return m_finish.transform.position.x;
	}
}
