/*
 * Manages level files for the editor: it lists the saved .bytes levels as buttons, confirms New,
 * Overwrite and Delete through a question window keyed by State, and turns the GEditor's columns,
 * items, background, speed and camera x into bytes and back. One writer, Save(BinaryWriter), and
 * one reader, Load(BinaryReader), serve every destination: level files, a temp file in the cache
 * folder, a ring of 20 in-memory undo snapshots, and the upload to the server. Start caches the
 * editor and calls ResetUndo, which stores the first undo snapshot. OnEnable rebuilds the file
 * list each time the panel is shown. Button handlers act only in State.Normal, and QuestionYes or
 * QuestionNo return the state to Normal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;

public class FileManager : MonoBehaviour {
	// Controlling variables
	private const string LUCKYMAN_API_URL = "levels-host.example/luckymanapi.php";
    public GameObject editorGameObject;
	public GameObject filesPanel;
	public GameObject saveWindow;
	public GameObject saveWindowTextBox;
	public GameObject questionWindow;
	public GameObject questionWTitle;
	public GameObject questionWContent;
	public GameObject fileButtonPrefab;
	/// <summary>
	/// Undo and Redo use these flags to tell the undo button whether each direction is available.
	/// </summary>
	public uiBtnUndo gUiBtnUndo;
	public InputField gInputLevelName;
	public GameObject gActivityIndicator;
	// Maintains the current File value when used
	public string levelName = string.Empty;

	// Actual File Path
	private string savePath = "Assets/Resources/levels";
	// Undo control variables
	private MemoryStream[] undoStates = new MemoryStream[20];
	// File control variables
	private string[] files;
	/// <summary>
	/// Index into files for the row the user clicked. UpdateFileList resets it to -1, meaning
	/// nothing is selected, and BtnLoad and BtnDelete only run when it is above -1.
	/// </summary>
	private int currentFileSelected;

	// Used to trigger question window actions ( state events )
	private State state;
	private GEditor editor;

	/// <summary>
	/// Slots in undoStates. olderUndoState is the oldest snapshot that can still be restored,
	/// newerUndoState is the slot NewUndo wrote last, and currentUndoState is the snapshot now
	/// loaded.
	/// </summary>
	private int olderUndoState;
	private int currentUndoState;
	private int newerUndoState;

	/// <summary>
	/// Selects what QuestionYes and QuestionNo do when the shared question window is answered.
	/// </summary>
	public enum State{
		Normal,
		SaveAs,
		Overwrite,
		Delete,
		New
	}
	
	/// <summary>
	/// Selects where Save and Load send or read the bytes: the selected level file, the temp cache
	/// file, or the current undo slot.
	/// </summary>
	public enum SaveMode{
		File,
		Temp,
		Undo
	}

	private void Start(){
		editor = editorGameObject.GetComponent<GEditor>();
		ResetUndo();
	}

	private void Update(){
	}

	/// <summary>
	/// Rebuilds the list on every enable so files saved or deleted since the last visit appear.
	/// </summary>
	private void OnEnable(){
		UpdateFileList();
	}

	/// <summary>
	/// Destroys the old buttons and makes one per file, each 60 units below the one before. The
	/// click index k is the file's position in files, so this list must be rebuilt whenever files
	/// changes. The panel height is 60 per row plus 30, so three files give 210.
	/// </summary>
	private void UpdateFileList(){
		foreach(Transform t in filesPanel.transform){
			Destroy(t.gameObject);
		}

		// Destroy takes effect at the end of the frame, so the old buttons are still children
		// while the new ones are added.
		files = Directory.GetFiles(savePath, "*.bytes");

		if(files.Length > 0){
			GameObject f;
			int k = 0;
			do{
				// Must instantiate to receiving events
				f = Instantiate(fileButtonPrefab);
				f.transform.SetParent(filesPanel.transform, false);
				// Calculate position since rect is not correct after instance
				f.transform.localPosition += Vector3.down * 60 * k;

				Transform text = f.transform.GetChild(0);
				text.gameObject.GetComponent<Text>().text = Path.GetFileNameWithoutExtension(files[k]);
				
				text = f.transform.GetChild(1);
				text.gameObject.GetComponent<Text>().text = File.GetLastWriteTime(files[k]).ToString();
				
				UIButtonOnX b = f.GetComponent<UIButtonOnX>();
				b.Set(UIButtonOnX.EventTypes.Click, this.gameObject, "OnClickFile", k);
				
				k++;
			}while(k < files.Length);

			// Resizes only the height, so the scroll view can reach the last row.
			filesPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(filesPanel.GetComponent<RectTransform>().sizeDelta.x, 60 * k + 30);
		}
		currentFileSelected = -1;
	}

	/// <summary>
	/// Copying the name into the input field means a following BtnSave targets the same file and
	/// opens the Overwrite question.
	/// </summary>
	public void OnClickFile(int index){
		currentFileSelected = index;
		gInputLevelName.text = Path.GetFileNameWithoutExtension( files[ index ] );
	}

	/// <summary>
	/// Does the confirmed action for the current state. Delete removes the file and rebuilds the
	/// list, which clears the selection. New empties the level, clears the name and sets the
	/// background to "Altamira". Overwrite saves under the input field's name. Normal and SaveAs do
	/// nothing.
	/// </summary>
	public void QuestionYes(){
		switch (state) {
			case State.Delete:
				File.Delete(files[currentFileSelected]);
				UpdateFileList();
				questionWindow.SetActive(false);
				state = State.Normal;
				break;
				
			// Starts an empty level with the default background.
			case State.New:
				DeleteAllLevel();
				levelName = string.Empty;
				questionWindow.SetActive(false);
				state = State.Normal;
				editor.backgroundName = "Altamira";
				editor.backgroundContainer.GetComponent<Background>().ChangeBackgroundByName(editor.backgroundName);
				break;
				
			case State.Normal:
				break;

			case State.Overwrite:
				levelName = gInputLevelName.text;
				questionWindow.SetActive(false);
				Save();
				UpdateFileList();
				state = State.Normal;
				break;
				
			case State.SaveAs:
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Closes the open window without acting and goes back to Normal. Overwrite and SaveAs also
	/// clear the save window's text box.
	/// </summary>
	public void QuestionNo(){
		switch ( state ) {
		case State.Delete:
			questionWindow.SetActive(false);
			state = State.Normal;
			break;
			
		case State.New:
			questionWindow.SetActive(false);
			state = State.Normal;
			break;
			
		case State.Normal:
			break;
			
		case State.Overwrite:
			questionWindow.SetActive(false);
			saveWindowTextBox.GetComponent<InputField>().text = string.Empty;
			state = State.Normal;
			break;

		case State.SaveAs:
			saveWindow.SetActive(false);
			saveWindowTextBox.GetComponent<InputField>().text = string.Empty;
			state = State.Normal;
			break;
		}
	}

	/// <summary>
	/// Hides both dialogs and the panel that holds this object, then tells the editor to become
	/// active. Each successful Load version ends by calling this.
	/// </summary>
	public void BtnClose(){
		questionWindow.SetActive(false);
		saveWindow.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		editor.SetActive(true);
	}

	/// <summary>
	/// Works only from Normal, so a pending question is never replaced by another one.
	/// </summary>
	public void BtnNew(){
		if(state == State.Normal){
			state = State.New;
			questionWTitle.GetComponent<Text>().text = "NEW";
			questionWContent.GetComponent<Text>().text = "Make sure you've saved your work. This action will clean the current level.";
			questionWindow.SetActive(true);
		}
	}

	/// <summary>
	/// An empty name only focuses the field. An existing file with that name opens the Overwrite
	/// question. Otherwise it saves at once, refreshes the list and briefly turns the field green.
	/// </summary>
	public void BtnSave(){
		if(state == State.Normal){
			if (gInputLevelName.text == string.Empty) {
				gInputLevelName.Select();
				Debug.Log("Save empty");
			}else if(File.Exists(savePath + "/" + gInputLevelName.text + ".bytes") == true) {
				state = State.Overwrite;
				questionWTitle.GetComponent<Text>().text = "OVERWRITE";
				questionWContent.GetComponent<Text>().text = "Overwrite " + gInputLevelName.text +" ?";
				questionWindow.SetActive(true);
			}else{
				Debug.Log("Save save");
				levelName = gInputLevelName.text;

				ColorBlock cb = gInputLevelName.colors;
				
				cb.normalColor = Color.green;
				
				gInputLevelName.colors = cb;
				
				// Invoke finds the method by its name, so ResetInputFieldNameColor must keep that
				// name.
				Invoke("ResetInputFieldNameColor", 0.3f);
				
				Save ();
				UpdateFileList ();
			}
		}
	}

	void ResetInputFieldNameColor(){
		ColorBlock cb = gInputLevelName.colors;
		cb.normalColor = Color.white;
		gInputLevelName.colors = cb;
	}

	public void BtnSaveAs(){
	}

	public void BtnLoad(){
		if(state == State.Normal && currentFileSelected > -1){
			Load();
		}
	}

	public void BtnDelete(){
		if( state == State.Normal && currentFileSelected > -1 ){
			state = State.Delete;
			questionWTitle.GetComponent<Text>().text = "DELETE";
			questionWContent.GetComponent<Text>().text = "Delete " + Path.GetFileNameWithoutExtension( files[currentFileSelected] ) +"?";
			questionWindow.SetActive(true);
		}
	}

	/// <summary>
	/// Destroys the tracked objects and replaces the three arrays with empty arrays of full size
	/// and zero counts. It then destroys every child left in the three containers, which also
	/// catches objects the arrays did not track.
	/// </summary>
	public void DeleteAllLevel(){
		for(int k = 0; k < editor.columnsLength; k++ ){
			Destroy( editor.columns[k] );
		}
		for(int k = 0; k < editor.decorationsLength; k++ ){
			Destroy( editor.decorations[k] );
		}
		for(int k = 0; k < editor.itemsLength; k++ ){
			Destroy( editor.items[k] );
		}

		editor.columns = new GameObject[GEditor.maxColumns];
		editor.columnsLength = 0;
		editor.items = new GameObject[GEditor.maxItems];
		editor.itemsLength = 0;
		editor.decorations = new GameObject[GEditor.maxDecorations];
		editor.decorationsLength = 0;
		
		foreach(Transform t in GEditor.self.columnsContainer.transform){
			Destroy (t.gameObject);
		}
		
		foreach(Transform t in GEditor.self.itemsContainer.transform){
			Destroy (t.gameObject);
		}
		
		foreach(Transform t in GEditor.self.decorationsContainer.transform){
			Destroy (t.gameObject);
		}
	}

	public void TempSave(){
		Save(SaveMode.Temp);
	}

	public void TempLoad(){
		Load(SaveMode.Temp);
	}

	/// <summary>
	/// For File it reads the selected entry of files, closes both streams even if reading throws,
	/// and then resets the undo ring so history starts from the loaded level. Temp reads the cache
	/// file that TempSave writes. Undo rewinds the current slot to position 0 and skips an empty
	/// slot.
	/// </summary>
	private void Load( SaveMode saveMode = SaveMode.File){
		switch(saveMode){

		case SaveMode.File:
			FileStream fileStream = new FileStream( files[currentFileSelected], FileMode.Open, FileAccess.Read );
			BinaryReader binaryReader = new BinaryReader( fileStream );
			try{
				Load(binaryReader);
			}finally{
				binaryReader.Close();
				fileStream.Close();
			}
			ResetUndo();
			break;
			
		case SaveMode.Temp:
			fileStream = new FileStream (Path.Combine(Application.temporaryCachePath, "tmplevel.lev"), FileMode.Open, FileAccess.Read);
			binaryReader = new BinaryReader(fileStream);
			Load(binaryReader);
			binaryReader.Close();
			fileStream.Close();
			break;

		case SaveMode.Undo:
			if(undoStates[ currentUndoState ] != null){
				undoStates[ currentUndoState ].Position = 0;
				// The reader is never closed, because closing a BinaryReader also closes its
				// stream, and the slot must stay readable for later Undo and Redo calls.
				binaryReader = new BinaryReader( undoStates[ currentUndoState ] ); 
				Load(binaryReader);
			}
			break;
		}
	}

	/// <summary>
	/// Resets the camera, then reads an int version and parses that layout. Each case must read
	/// fields in the same order they were written. An unknown version only logs an error and leaves
	/// the current level as it is.
	/// </summary>
	private void Load(BinaryReader br){
		CameraRuntime.self.ResetPosition();
		int version = br.ReadInt32();

		switch(version){

			// Version 2 has no level name, so levelName keeps its old value. Its layout is columns
			// (x, y, two texture ints, one unused bool), then items (x, y, type) at z 2, then
			// decorations (x, y, two texture ints) at z 1, then the background name.
			case 2: // ---------- . 0.2.8
			DeleteAllLevel();
			Debug.Log("load v2");

			int totalObjects = br.ReadInt32();
			for( int k = 0; k < totalObjects; k++ ){
				editor.Add( GEditor.Editing.columns );
				// C# evaluates arguments left to right, so the first ReadSingle is x and the
				// second is y. The index k assumes Add puts each new object at the next slot of
				// the freshly cleared array.
				editor.columns[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 0);
				editor.columns[k].GetComponent<Column>().SetTexture(br.ReadInt32(), br.ReadInt32());
				br.ReadBoolean(); //Out of uso
			}

			totalObjects = br.ReadInt32();
			for( int k = 0; k < totalObjects; k++ ){
				editor.Add( GEditor.Editing.items );
				editor.items[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 2);
				editor.items[k].GetComponent<Item>().SetItemType( (Item.Types)br.ReadInt32() );
			}

			totalObjects = br.ReadInt32();
			for( int k = 0; k < totalObjects; k++ ){
				editor.Add( GEditor.Editing.decoration );
				editor.decorations[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 1);
				editor.decorations[k].GetComponent<Decoration>().SetTexture( br.ReadInt32(), br.ReadInt32() );
			}

			editor.backgroundName = br.ReadString();
			editor.backgroundContainer.GetComponent<Background>().ChangeBackgroundByName ( editor.backgroundName );
			BtnClose ();
			break;

			// Version 4 stores the name, the columns, and items as world x, y and type, then the
			// background and the speed. It has no decorations.
			case 4: // ----------- 0.23.2
				DeleteAllLevel();
				Debug.LogWarning( "[FileManager] Load V4 - Converting to new editor. You must check for errors, save and load." );
				levelName = br.ReadString();

				totalObjects = br.ReadInt32();
				for( int k = 0; k < totalObjects; k++ ){
					editor.Add( GEditor.Editing.columns );
					editor.columns[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 0);
					editor.columns[k].GetComponent<Column>().SetTexture(br.ReadInt32(), br.ReadInt32());
					br.ReadBoolean(); //Out of uso
				}
				totalObjects = br.ReadInt32();
				for( int k = 0; k < totalObjects; k++ ){
					editor.Add( GEditor.Editing.items );
					editor.items[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 2);
					
					// Derives the column index from world x. For example, 3.995 becomes 4.0046 and
					// truncates to 4, while 3.98 becomes 3.9896 and truncates to 3.
					editor.items[k].GetComponent<Item>().positionInColumns = (int)(editor.items[k].transform.position.x + 0.009615385f);

					if(editor.items[k].transform.position.x % GEditor.gridSize < 0.1f ){
						editor.items[k].GetComponent<Item>().isBetweenColumns = true;
					}else{
						editor.items[k].GetComponent<Item>().isBetweenColumns = false;
					}

					editor.items[k].GetComponent<Item>().SetItemType( (Item.Types)br.ReadInt32() );
				}
				editor.backgroundName = br.ReadString();
				editor.backgroundContainer.GetComponent<Background>().ChangeBackgroundByName ( editor.backgroundName );
				editor.levelSpeed = br.ReadSingle();
				editor.RepositionColumnsAndItems();
				BtnClose();
				break;

			// Version 5 is the layout Save writes: name, columns, then items as a between-columns
			// flag, a column index, y and type, then background, speed and camera x.
			case 5: // ----------- 0.27.2
				DeleteAllLevel();
				Debug.Log("load v5");
				levelName = br.ReadString();

				totalObjects = br.ReadInt32();
				for( int k = 0; k < totalObjects; k++ ){
					editor.Add( GEditor.Editing.columns );
					editor.columns[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 0);
					editor.columns[k].GetComponent<Column>().SetTexture(br.ReadInt32(), br.ReadInt32());
					br.ReadBoolean(); //Out of uso
				}
				totalObjects = br.ReadInt32();
				for( int k = 0; k < totalObjects; k++ ){
					editor.Add( GEditor.Editing.items );
					editor.items[k].GetComponent<Item>().isBetweenColumns = br.ReadBoolean();
					editor.items[k].GetComponent<Item>().positionInColumns = br.ReadInt32();
					editor.items[k].transform.localPosition = new Vector3( 0, br.ReadSingle(), 0);
					editor.items[k].GetComponent<Item>().SetItemType( (Item.Types)br.ReadInt32() );
				}
				editor.backgroundName = br.ReadString();
				editor.backgroundContainer.GetComponent<Background>().ChangeBackgroundByName ( editor.backgroundName );
				editor.levelSpeed = br.ReadSingle();
				// Restores only the camera's x and keeps its y and z.
				Camera.main.transform.position = new Vector3( br.ReadSingle(), Camera.main.transform.position.y, Camera.main.transform.position.z);
				editor.RepositionColumnsAndItems();
				BtnClose();
				break;

			default:
				Debug.LogError("Can't load this level file version");
				break;
		}
	}

	/// <summary>
	/// File mode uses FileMode.Create, which replaces any existing level of that name. Undo mode
	/// disposes the stream in the current slot and writes a new one. Its writer stays open so the
	/// stream can be read back later.
	/// </summary>
	private void Save( SaveMode saveMode = SaveMode.File){
		switch(saveMode){

		case SaveMode.File:
			FileStream fileStream = new FileStream( savePath + "/" + levelName + ".bytes", FileMode.Create, FileAccess.ReadWrite );
			BinaryWriter binaryWriter = new BinaryWriter( fileStream );
			
			Save(binaryWriter);
			
			binaryWriter.Close();
			fileStream.Close();
			break;

		case SaveMode.Temp:
			fileStream = new FileStream (Path.Combine(Application.temporaryCachePath, "tmplevel.lev"), FileMode.Create, FileAccess.ReadWrite);
			binaryWriter = new BinaryWriter(fileStream);
			Save(binaryWriter);
			binaryWriter.Close();
			fileStream.Close();
			break;

		case SaveMode.Undo:
			if(undoStates[ currentUndoState ] == null){
				undoStates[ currentUndoState ] = new MemoryStream();
			}else{
				undoStates[ currentUndoState ].Dispose();
				undoStates[ currentUndoState ] = new MemoryStream();
			}
			binaryWriter = new BinaryWriter( undoStates[ currentUndoState ] );
			Save (binaryWriter);
			break;
		}
	}

	/// <summary>
	/// Always writes version 5, in the same order as the version 5 branch of Load. There is no
	/// decoration section, so decorations are not part of saved data.
	/// </summary>
	private void Save (BinaryWriter bw){
		// Required by undo states
		editor = editorGameObject.GetComponent<GEditor>();

		// Sorting first means items are stored left to right, both in files and in undo snapshots.
		ReorderItems();
		bw.Write(5);
		bw.Write(levelName); //for version 4 or higher

		bw.Write(editor.columnsLength);
		for(int k = 0; k < editor.columnsLength; k++ ){
			bw.Write( editor.columns[k].transform.position.x );
			bw.Write( editor.columns[k].transform.position.y );
			bw.Write( editor.columns[k].GetComponent<Column>().GetTextureFileIndex() );
			bw.Write( editor.columns[k].GetComponent<Column>().GetTextureSpriteIndex() );
			bw.Write ( false );
		}

		bw.Write( editor.itemsLength );
		for(int k = 0; k < editor.itemsLength; k++ ){

			// An object without an Item component gets false and 0 for these two fields, which
			// keeps the record length the same.
			if( editor.items[k].GetComponent<Item>() != null ){
				bw.Write( editor.items[k].GetComponent<Item>().isBetweenColumns);
				bw.Write( editor.items[k].GetComponent<Item>().positionInColumns);
			}else{
				bw.Write(false);
				bw.Write(0);				
			}

			bw.Write( editor.items[k].transform.position.y );
			bw.Write( (int)editor.items[k].GetComponent<Item>().type );

		}

		bw.Write( editor.backgroundName );
		bw.Write( editor.levelSpeed );

		// Save level the last editor camera position
		bw.Write( Camera.main.transform.position.x );
	}

	/*
	 * This function sorts the items from left to right by their x position
	 */
	private void ReorderItems(){
		// Bubble sort by world x. Each pass moves from the end down to k and swaps neighbours that
		// are out of order. For x values [3,1,2]: when k=1, j=1 swaps to give [1,3,2]; when k=2,
		// j=2 swaps to give [1,2,3]. Items with equal x are never swapped.
		for(int k = 1; k < editor.itemsLength; k++){
			for(int j = editor.itemsLength - 1; j >= k; j--){
				if(editor.items[ j - 1 ].transform.position.x > editor.items[ j ].transform.position.x){
					GameObject o = editor.items[ j - 1 ];
					editor.items[ j - 1 ] = editor.items[ j ];
					editor.items[ j ] = o;
				}
			}
		}

		// In the Unity editor only, checks the result again and logs any pair that is still out of
		// order.
		if(Application.isEditor){
			for(int k = 1; k < editor.itemsLength; k++){
				if(editor.items[ k - 1 ].transform.position.x > editor.items[ k ].transform.position.x){
					Debug.LogError("[FileManager] Item " + (k-1) + " is not ordered left to right");
				}
			}
		}
	}

	/// <summary>
	/// Moves to the next slot, wrapping from 19 to 0, and marks it newest, which drops any redo
	/// history. When the ring is full, newer lands on older, so older moves up one and the oldest
	/// snapshot is lost. After ResetUndo, 19 calls reach slot 19, and the 20th wraps to 0, which
	/// pushes older from 0 to 1.
	/// </summary>
	public void NewUndo(){
		currentUndoState++;

		// See: http://en.wikipedia.org/wiki/Circular_buffer
		if(currentUndoState >= undoStates.Length)
			currentUndoState = 0;

		newerUndoState = currentUndoState;

		if(olderUndoState == newerUndoState){
			olderUndoState++;
			if(olderUndoState >= undoStates.Length){
				olderUndoState = 0;
			}
		}

		Save(SaveMode.Undo);

		gUiBtnUndo.canRedo = false;
		gUiBtnUndo.canUndo = true;
	}

	/// <summary>
	/// Steps back one slot, wrapping from 0 to 19. It refuses to step onto the newest slot or an
	/// empty slot. Undo is disabled once the oldest snapshot is reached.
	/// </summary>
	public void Undo(){
		int newCurrentUndoState = currentUndoState - 1;
		if( newCurrentUndoState < 0){
			newCurrentUndoState = undoStates.Length - 1;
		}
		if(newCurrentUndoState != newerUndoState && undoStates[ newCurrentUndoState ] != null ){
			currentUndoState = newCurrentUndoState;
			Load(SaveMode.Undo);

			if( currentUndoState == olderUndoState ){
				gUiBtnUndo.canUndo = false;
			}else{
				gUiBtnUndo.canUndo = true;
			}
			gUiBtnUndo.canRedo = true;
		}
	}

	/// <summary>
	/// Steps forward one slot, wrapping from 19 to 0, and only while the current slot is not the
	/// newest.
	/// </summary>
	public void Redo(){
		int newCurrentUndoState = currentUndoState + 1;
		if( newCurrentUndoState >= undoStates.Length ){
			newCurrentUndoState = 0;
		}
		// Redo stops at the newer slot, the latest state that NewUndo marks.
		if(currentUndoState != newerUndoState && undoStates[ newCurrentUndoState ] != null ){
			currentUndoState = newCurrentUndoState;
			Load(SaveMode.Undo);
			
			if( currentUndoState == newerUndoState ){
				gUiBtnUndo.canRedo = false;
			}else{
				gUiBtnUndo.canRedo = true;
			}
			gUiBtnUndo.canUndo = true;
		}
	}

	/// <summary>
	/// Disposes every snapshot, sets all three indices to 0 and saves the current level into slot 0
	/// as the only state. Both buttons are disabled until NewUndo runs.
	/// </summary>
	public void ResetUndo(){
		foreach(MemoryStream undoState in undoStates){
			if(undoState != null){
				undoState.Dispose();
			}
		}
		undoStates = new MemoryStream[undoStates.Length];
		olderUndoState = 0;
		currentUndoState = 0;
		newerUndoState = 0;
		Save(SaveMode.Undo);
		
		gUiBtnUndo.canUndo = false;
		gUiBtnUndo.canRedo = false;
	}

	/// <summary>
	/// Uses the same writer as level files, so published bytes have the file layout. ToArray copies
	/// the bytes before the using blocks dispose the stream, and the coroutine receives that copy.
	/// </summary>
	public void BtnPublish(){
		byte[] levelByteArray;
		
		using(MemoryStream stream = new MemoryStream()){
			using(BinaryWriter binaryWriter = new BinaryWriter( stream )){
				Save( binaryWriter );
				levelByteArray = stream.ToArray();
				StartCoroutine(PublishLevelToServer( levelByteArray ));
			}
		}
	}

	/// <summary>
	/// Posts a multipart form with the action, a fixed user value, the level name and the bytes as
	/// a file named after the level. The activity indicator stays visible until the request
	/// finishes. On failure it logs the error and the response text, and on success it logs the
	/// response.
	/// </summary>
	private IEnumerator PublishLevelToServer(byte[] level){
		
		WWWForm form = new WWWForm();
		form.AddField( "action", "publishLevel" );
		form.AddField( "user", "unityEditorTestUser" );
		form.AddField( "levelName", levelName );
		form.AddBinaryData( "levelData", level, levelName + ".bytes" );
	
		gActivityIndicator.SetActive(true);
		
		WWW w = new WWW(LUCKYMAN_API_URL, form);
		yield return w;
		
		if(!string.IsNullOrEmpty(w.error)){
			Debug.LogError (w.error + " " + w.text);
		}else{
			Debug.Log("Level upload completed - " + w.text);
		}

		gActivityIndicator.SetActive(false);
	}
}
