/*
 * Keeps a sliding window of nine road-and-building segments, each 200 units long on z, around the
 * object this component sits on. It reuses a fixed pool of 20 segments rather than creating new
 * ones. InitStart builds the pool, activates nine random segments at slots -4 to 4, and sets
 * Inited. Each Update finds the slot under the object's position. When that slot changes, one
 * segment is retired from the far end and a random pooled one is placed at the other end.
 */
using UnityEngine;
using System.Collections;

public class csBLMapManager : MonoBehaviour {

	int AllBuildCounts;
	/// <summary>
	/// Inactive pool, which holds 11 segments after InitStart. Each shift removes one and adds one,
	/// so a random pick always finds a segment.
	/// </summary>
	ArrayList RemainMaps = new ArrayList();
	ArrayList AllBuildMaps;
	/// <summary>
	/// Active segments in ascending zNo order, with index 0 the rearmost.
	/// </summary>
	ArrayList CurActivedMaps = new ArrayList();
	Transform myTransform;
	int prevMapzNo;
	csBLGlobal gValue;
	csBLVehicleManager gVehicleManager;

	public int constMaxMapCount = 20;
	public bool Inited = false;

	void Start () {
	}

	public void InitStart(){
		gValue = transform.GetComponent<csBLGlobal>();
		gVehicleManager = transform.GetComponent<csBLVehicleManager>();

		constMaxMapCount = 20;

		Object[] objs = Resources.LoadAll( "Buildings/BuildingSN" );
		AllBuildCounts = objs.Length;
		for ( int i = 0; i < constMaxMapCount; i++ ){
			// Cycles building numbers through 1..AllBuildCounts, e.g. with 7 prefabs: 1-7, 1-7,
			// 1-6. An empty folder makes the modulo divide by zero.
			int buildno = i % AllBuildCounts + 1;
			csBLMapInfo mapInfo = new csBLMapInfo( buildno );
			RemainMaps.Add( mapInfo );
		}
		for ( int i = -4; i <= 4; i++ ){
			int randindex = UnityEngine.Random.Range( 0, RemainMaps.Count );
			CurActivedMaps.Add( (csBLMapInfo)RemainMaps[randindex] );
			RemainMaps.RemoveAt( randindex );
		}
		CreateInitMapState();
		prevMapzNo = 0;
		myTransform = transform;

		Inited = true;
	}

	void CreateInitMapState(){
		for( int i = 0; i < CurActivedMaps.Count; i++ ){
			csBLMapInfo zMap = (csBLMapInfo)CurActivedMaps[i];
			zMap.SetActiveMap( i - 4 );
		}
	}

	void Update () {
		if ( !Inited ) return;
		if ( gValue.fBonousLevelDone ) return;
		// A position outside every active segment reads as slot 0. Each change shifts exactly one
		// segment however many slots it spans, and prevMapzNo takes the new slot directly.
		int curMapzNo = GetCurMapzNo( myTransform.position );
		if ( prevMapzNo != curMapzNo ){
			if ( prevMapzNo < curMapzNo )
				CreateForwardMap();
			else
				CreateBackMap();
			prevMapzNo = curMapzNo;
		}
	}

	void CreateForwardMap(){
		csBLMapInfo zMap = (csBLMapInfo)CurActivedMaps[CurActivedMaps.Count - 1];
		int curMapNo = zMap.zNo;
		csBLMapInfo oldMap = (csBLMapInfo)CurActivedMaps[0];
		// The pick happens before oldMap joins the pool, so the segment just retired cannot come
		// straight back.
		int randindex = UnityEngine.Random.Range( 0, RemainMaps.Count );
		csBLMapInfo newMap = (csBLMapInfo)RemainMaps[randindex];
		newMap.SetActiveMap( curMapNo + 1 );
		oldMap.SetInActiveMap();
		CurActivedMaps.RemoveAt( 0 );
		RemainMaps.RemoveAt( randindex );
		CurActivedMaps.Add( newMap );
		RemainMaps.Add( oldMap );
	}

	void CreateBackMap(){
		csBLMapInfo zMap = (csBLMapInfo)CurActivedMaps[0];
		int curMapNo = zMap.zNo;
		csBLMapInfo oldMap = (csBLMapInfo)CurActivedMaps[CurActivedMaps.Count - 1];
		int randindex = UnityEngine.Random.Range( 0, RemainMaps.Count );
		csBLMapInfo newMap = (csBLMapInfo)RemainMaps[randindex];
		newMap.SetActiveMap( curMapNo - 1 );
		oldMap.SetInActiveMap();
		CurActivedMaps.RemoveAt( CurActivedMaps.Count - 1 );
		RemainMaps.RemoveAt( randindex );
		CurActivedMaps.Insert( 0, newMap );
		RemainMaps.Add( oldMap );
	}
	
	/// <summary>
	/// Neighbouring segments share boundary z values, so a position exactly on a boundary belongs
	/// to the lower slot, which is found first.
	/// </summary>
	int GetCurMapzNo( Vector3 pos ){
		for ( int i = 0; i < CurActivedMaps.Count; i++ ){
			csBLMapInfo zMap = (csBLMapInfo)CurActivedMaps[i];
			
			if ( zMap.PosInMap( pos ) ){
				return zMap.zNo;
			}
		}
		return 0;
	}
}

public class  csBLMapInfo{

	public int zNo;
	int BuildNo;
	GameObject buildGO;
	GameObject RoadGO;

	public csBLMapInfo( int buildno ){
		BuildNo = buildno;
		string BuildName = "BuildingSN" + BuildNo.ToString();
		// Each info owns one building instance and one road instance, both created hidden.
		buildGO = GameObject.Instantiate( Resources.Load( "Buildings/BuildingSN/" + BuildName ) ) as GameObject;
		RoadGO = GameObject.Instantiate( Resources.Load( "Roads/RoadSN" ) ) as GameObject;
		SetInActiveMap();
	}

	public void SetActiveMap( int zno ){
		zNo = zno;
		buildGO.transform.position = new Vector3( 0, 0, zNo * 200 );
		RoadGO.transform.position = new Vector3( 0, 0, zNo * 200 );
		// The road's active state stands for both objects.
		if ( !RoadGO.activeSelf ){
			buildGO.SetActive( true );
			RoadGO.SetActive( true );
		}
	}

	public void SetInActiveMap(){
		if ( RoadGO.activeSelf ){
			buildGO.SetActive( false );
			RoadGO.SetActive( false );
		}
	}

	/// <summary>
	/// Bounds are inclusive: x in -100..100 and z within 100 of zNo*200. For example, zNo 3 covers
	/// z 500..700.
	/// </summary>
	public bool PosInMap( Vector3 pos ){
		if ( pos.x < -100 ) return false;
		if ( pos.x > 100 ) return false;
		if ( pos.z < zNo*200-100 ) return false;
		if ( pos.z > zNo*200+100 ) return false;
		return true;
	}
}
