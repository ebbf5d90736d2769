# Stand-in for the game's server (login and posting a game), on 127.0.0.1.
# Run: python3 stubs/server/server.py [port]   (port 8080 by default, as app.config's ServerUrl)
# Each POST is "id=..&pass=..&apl=..&cmd=..&prm=..\n" followed by the game; the head is logged,
# the whole post is kept in received.dat in the current directory, and the answer is "OK".
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        head = body.split(b"\n", 1)[0]
        print("POST %s %s, %d bytes" % (self.path, head.decode("latin-1"), len(body)), flush=True)
        with open("received.dat", "wb") as f:
            f.write(body)
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
server = HTTPServer(("127.0.0.1", port), Handler)
print("stk4 server on 127.0.0.1:%d" % port, flush=True)
server.serve_forever()
