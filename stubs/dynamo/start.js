// Stand-in for the DynamoDB service of the game's cloud backup: dynalite in memory on the port of
// DYNAMO_ENDPOINT (default http://127.0.0.1:4567; port 0 takes a free one, printed when ready) with
// the game's table "GunsRoyale" (hash key userId, a string). Signatures are not checked.
const dynalite = require('dynalite');
const server = dynalite({ createTableMs: 0 });
const table = { TableName: 'GunsRoyale', KeySchema: [{ AttributeName: 'userId', KeyType: 'HASH' }],
	AttributeDefinitions: [{ AttributeName: 'userId', AttributeType: 'S' }],
	ProvisionedThroughput: { ReadCapacityUnits: 5, WriteCapacityUnits: 5 } };
server.listen(new URL(process.env.DYNAMO_ENDPOINT || 'http://127.0.0.1:4567').port || 80, '127.0.0.1', async () => {
	const port = server.address().port;
	const res = await fetch(`http://127.0.0.1:${port}/`, { method: 'POST', body: JSON.stringify(table), headers: {
		'Content-Type': 'application/x-amz-json-1.0', 'X-Amz-Target': 'DynamoDB_20120810.CreateTable',
		'X-Amz-Date': '20000101T000000Z', Authorization: 'AWS4-HMAC-SHA256 Credential=local/20000101/local/dynamodb/aws4_request, SignedHeaders=host, Signature=0' } });
	console.log(`dynamo stand-in on 127.0.0.1:${port}: ${res.status}`);
});
