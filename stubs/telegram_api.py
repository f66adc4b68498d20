#!/usr/bin/env python3
"""Stand-in for the Telegram Bot API's sendMessage call, on 127.0.0.1 (not the real service).

Run:  python3 stubs/telegram_api.py [port]       (default port 8081)
Then start IPMonitor with TELEGRAM_API_URL=http://127.0.0.1:8081.

POST /bot<token>/sendMessage with chat_id and text (JSON or form data): prints the message and
answers {"ok": true, "result": {...}}; an empty token or chat_id is refused with "ok": false, as
the API does. Any other POST (an SMS/WhatsApp gateway URL pointed here) is printed and answered
{"ok": true}.
"""
import json
import re
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs


class Handler(BaseHTTPRequestHandler):
    next_id = 1

    def answer(self, code, body):
        data = json.dumps(body).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        match = re.fullmatch(r"/bot([^/]*)/sendMessage", self.path)
        if not match:
            print(f"gateway POST {self.path}: {raw}", flush=True)
            return self.answer(200, {"ok": True})
        if "json" in (self.headers.get("Content-Type") or ""):
            fields = json.loads(raw or "{}")
        else:
            fields = {k: v[0] for k, v in parse_qs(raw).items()}
        chat_id, text = str(fields.get("chat_id") or ""), fields.get("text") or ""
        if not match.group(1):
            return self.answer(401, {"ok": False, "error_code": 401, "description": "Unauthorized"})
        if not chat_id:
            return self.answer(400, {"ok": False, "error_code": 400,
                                     "description": "Bad Request: chat_id is empty"})
        if not text:
            return self.answer(400, {"ok": False, "error_code": 400,
                                     "description": "Bad Request: message text is empty"})
        print(f"telegram sendMessage to {chat_id}: {text}", flush=True)
        message_id, Handler.next_id = Handler.next_id, Handler.next_id + 1
        self.answer(200, {"ok": True, "result": {"message_id": message_id, "date": int(time.time()),
                                                 "chat": {"id": chat_id}, "text": text}})

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8081
    print(f"Telegram Bot API stand-in on http://127.0.0.1:{port}", flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
